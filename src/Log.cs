/*
 * Writes each log line to standard output as given.
 */
using System;

namespace SylaTec
{
    class Log
    {
        public static void WriteLog(string line)
        {
            Console.WriteLine(line);
        }
    }
}
