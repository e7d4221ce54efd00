/*
 * Describes one scanned source, a file or an .mbox folder, with the message file paths gathered
 * under it.
 */
using System;
using System.Collections.Generic;

namespace SylaTec
{
    class Node
    {
        public string FullPath;
        public string Type;
        public string Tag;
        public List<string> EmailList = new List<string>();

        public int MSGCount
        {
            get { return EmailList.Count; }
        }
    }
}
