/*
 * Keeps the run's settings and progress as static fields for the whole process. Main sets
 * exportType, nameType, embedAttach, stopExport and selectedFiles, then destination for file
 * exports, or imapClient and rootname for IMAP. scan sets appleversion only when the source is a
 * folder.
 */
using System;
using System.Collections.Generic;

namespace SylaTec
{
    class variables
    {
        public static List<Node> selectedFiles = new List<Node>();

        /// <summary>
        /// Written by the Ctrl+C handler, which runs on a thread other than the export's.
        /// </summary>
        public static bool stopExport = false;
        public static bool embedAttach = false;

        public static string exportType = null;
        public static string ext = null;
        public static string exportStatus = null;
        public static string folder = null;
        public static string item = null;
        public static string destination = null;
        public static string appleversion = null;
        public static readonly string productType = "1";
        public static string rootname = null;

        public static int foldercount = 0;
        public static int emailCount = 0;
        public static int fileCount = 0;
        public static int fileCountdisp = 0;
        public static int nameType = 0;

        public static List<int> totExportedCountlist = new List<int>();
        public static List<int> totItemCountlist = new List<int>();
        public static List<string> exportStatlist = new List<string>();
        public static List<string> mboxfilesList = new List<string>();

        public static Aspose.Email.Clients.Imap.ImapClient imapClient = null;
    }
}
