/*
 * Builds a fresh sample tree under a unique temp folder for each test, writes messages in the
 * .emlx layout, and runs the program in this process. Run calls Program.Main directly, so its exit
 * code is returned and static state carries over from one run to the next.
 */
using System;
using System.IO;
using System.Text;

namespace SylaTec.Tests
{
    // A small Apple Mail tree in a temp folder: V10/acc/INBOX.mbox with 1.emlx (text body, Cc, a line that
    // starts with "From ", notes.txt attached) and 2.emlx, INBOX.mbox/Work.mbox with 3.emlx, an empty Drafts.mbox.
    static class Tree
    {
        public static string Make()
        {
            // The Guid keeps each test's tree apart from the others. Nothing here deletes it.
            string root = Path.Combine(Path.GetTempPath(), "minenix-" + Guid.NewGuid().ToString("N"));
            string inbox = Path.Combine(root, "V10", "acc", "INBOX.mbox");
            Emlx(Path.Combine(inbox, "Messages", "1.emlx"), "Hello one", "First body line\nFrom here on & more", true);
            Emlx(Path.Combine(inbox, "Messages", "2.emlx"), "Hello two", "Second body", false);
            Emlx(Path.Combine(inbox, "Work.mbox", "Messages", "3.emlx"), "Work three", "Third body", false);
            // Drafts.mbox gets no Messages folder, so it holds no message files.
            Directory.CreateDirectory(Path.Combine(root, "V10", "acc", "Drafts.mbox"));
            return root;
        }

        public static void Emlx(string path, string subject, string body, bool attachment)
        {
            // Every message has the same Date, which gives 05-03-2024 in the output names.
            string message = "From: Alice Smith <alice@example.com>\nTo: Bob <bob@example.com>\n"
                + (attachment ? "Cc: Carol <carol@example.com>\n" : "")
                + "Subject: " + subject + "\nDate: Tue, 05 Mar 2024 10:20:30 +0000\nMIME-Version: 1.0\n";
            if (attachment)
            {
                // With an attachment, the body and notes.txt become two text/plain parts of a
                // multipart/mixed message with the boundary XX.
                message += "Content-Type: multipart/mixed; boundary=\"XX\"\n\n--XX\nContent-Type: text/plain\n\n" + body
                    + "\n--XX\nContent-Type: text/plain; name=\"notes.txt\"\nContent-Disposition: attachment; filename=\"notes.txt\"\n\n"
                    + "attached notes\n--XX--\n";
            }
            else
            {
                message += "\n" + body + "\n";
            }
            // The count is in UTF-8 bytes, not characters. For example, "Отчёт" is 5 characters
            // but 10 bytes.
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The .emlx layout is the byte-count line, then the message, then an empty plist.
            // File.WriteAllText writes UTF-8 with no byte order mark, so the count matches the
            // message bytes on disk.
            File.WriteAllText(path, bytes.Length + "\n" + message + "<?xml version=\"1.0\"?>\n<plist version=\"1.0\"><dict/></plist>\n");
        }

        public static int Run(params string[] args)
        {
            return Program.Main(args);
        }
    }
}
