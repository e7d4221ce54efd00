/*
 * Checks the command line, copies the settings into the static fields of variables, scans the
 * source into Node entries, then runs one Export method picked by type. Those methods take no
 * arguments, so every setting is placed in variables before the call. Ctrl+C during the export
 * only sets a stop flag. Exit codes are 2 for bad arguments, 1 when the IMAP client cannot be
 * created, and 0 when the export returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SylaTec
{
    class Program
    {
        public static string usage =
            "Usage: MineNix <type> <source> <destination> [naming 0-9] [--embed]\n" +
            "       MineNix IMAP <source> <host> <port> <user> <password> <root folder>\n" +
            "type: EML MSG MHT HTML PDF DOC TXT CSV MBOX THUNDERBIRD PST";

        public static string[] types = { "EML", "MSG", "MHT", "HTML", "PDF", "DOC", "TXT", "CSV", "MBOX", "THUNDERBIRD", "PST", "IMAP" };

        public static int Main(string[] args)
        {
            string error = null;
            string type = args.Length > 0 ? args[0].ToUpper() : null;
            int nameType = 0;

            // IMAP needs seven arguments (type, source, host, port, user, password, root folder);
            // every other type needs type, source and destination.
            if (args.Length < 3 || (type == "IMAP" && args.Length < 7))
            {
                error = "Missing arguments.";
            }
            else if (!types.Contains(type))
            {
                error = "Unknown type: " + args[0];
            }
            else if (!File.Exists(args[1]) && !Directory.Exists(args[1]))
            {
                error = "Source does not exist: " + args[1];
            }
            else if (type != "IMAP" && args.Length > 3 && args[3] != "--embed" && !(int.TryParse(args[3], out nameType) && nameType >= 0 && nameType <= 9))
            {
                error = "Naming must be 0-9: " + args[3];
            }

            if (error != null)
            {
                Console.Error.WriteLine(error);
                Console.Error.WriteLine(usage);
                return 2;
            }

            variables.exportType = type;
            variables.nameType = nameType;
            variables.embedAttach = args.Contains("--embed");
            variables.stopExport = false;
            // Trailing separators are trimmed so that scan takes the folder's own name: /m/Mail/
            // becomes /m/Mail, named Mail. Scanning runs before any IMAP connection is tried.
            variables.selectedFiles = scan(Path.GetFullPath(args[1]).TrimEnd(Path.DirectorySeparatorChar));

            if (type == "IMAP")
            {
                try
                {
                    // A port that is not a number makes int.Parse throw, and the catch reports
                    // that as a connection failure with exit code 1.
                    variables.imapClient = new Aspose.Email.Clients.Imap.ImapClient(args[2], int.Parse(args[3]), args[4], args[5]);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Cannot reach or log in to the IMAP server: " + e.Message);
                    return 1;
                }
                variables.rootname = args[6];
            }
            else
            {
                variables.destination = Path.GetFullPath(args[2]).TrimEnd(Path.DirectorySeparatorChar);
                Directory.CreateDirectory(variables.destination);
            }

            // The handler is attached only around the export, so Ctrl+C during argument checks or
            // scanning still ends the process.
            Console.CancelKeyPress += stop;

            if (type == "MBOX" || type == "THUNDERBIRD")
            {
                Export.savetoMBOX();
            }
            else if (type == "PST")
            {
                Export.savetoPST();
            }
            else if (type == "IMAP")
            {
                Export.savetoImap();
                variables.imapClient.Dispose();
            }
            else
            {
                Export.save();
            }

            Console.CancelKeyPress -= stop;

            if (variables.stopExport)
            {
                Console.WriteLine("Export stopped by Ctrl+C.");
            }
            return 0;
        }

        public static void stop(object sender, ConsoleCancelEventArgs e)
        {
            e.Cancel = true;
            variables.stopExport = true;
        }

        /// <summary>
        /// A file gives one "file" node with no messages listed. A folder gives one "dir" node per
        /// .mbox folder at any depth, in ordinal path order. Its tag is relative to the source's
        /// parent: for source /m/V3, the folder /m/V3/a/In.mbox gets the tag V3/a/In.mbox.
        /// </summary>
        public static List<Node> scan(string source)
        {
            List<Node> nodes = new List<Node>();

            if (File.Exists(source))
            {
                nodes.Add(new Node { FullPath = source, Type = "file" });
                return nodes;
            }

            variables.appleversion = Path.GetFileName(source);
            string parent = Path.GetDirectoryName(source);

            foreach (string dir in Directory.GetDirectories(source, "*.mbox", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal))
            {
                Node n = new Node { FullPath = dir, Type = "dir", Tag = Path.GetRelativePath(parent, dir) };
                addMessages(n, dir);
                nodes.Add(n);
            }
            return nodes;
        }

        /// <summary>
        /// Takes the .emlx and .eml files of dir in ordinal order, matching the extensions
        /// case-sensitively, then recurses into subfolders. Nested .mbox folders are skipped
        /// because scan makes a separate node for each.
        /// </summary>
        public static void addMessages(Node n, string dir)
        {
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (file.EndsWith(".emlx") || file.EndsWith(".eml"))
                {
                    n.EmailList.Add(file);
                }
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                if (!sub.EndsWith(".mbox"))
                {
                    addMessages(n, sub);
                }
            }
        }
    }
}
