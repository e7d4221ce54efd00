using System.IO;
using System.IO.Compression;
using System.Linq;
using MimeKit;
using Xunit;

namespace SylaTec.Tests
{
    public class MailboxTests
    {
        /// <summary>
        /// Parses the file message by message as mbox, split on its "From " lines, and returns the
        /// subjects in file order.
        /// </summary>
        static string[] split(string mbox)
        {
            using (FileStream stream = File.OpenRead(mbox))
            {
                MimeParser parser = new MimeParser(stream, MimeFormat.Mbox);
                string[] subjects = { };
                while (!parser.IsEndOfStream)
                {
                    subjects = subjects.Append(parser.ParseMessage().Subject).ToArray();
                }
                return subjects;
            }
        }

        static string[] entries(string pst)
        {
            using (ZipArchive zip = ZipFile.OpenRead(pst))
            {
                // Sorting ordinally gives a fixed order that exact array comparisons can rely on.
                return zip.Entries.Select(e => e.FullName).OrderBy(e => e, System.StringComparer.Ordinal).ToArray();
            }
        }

        [Fact]
        public void MboxWritesOneMboxAMailboxWithQuotedFromLines()
        {
            string root = Tree.Make();

            Tree.Run("MBOX", root + "/V10", root + "/out");

            string inbox = File.ReadAllText(root + "/out/acc/INBOX/INBOX.mbox");
            // Exactly two lines start with "From ", one for each message, so the body line "From
            // here on" must have been quoted.
            Assert.Equal(2, inbox.Split('\n').Count(l => l.StartsWith("From ")));
            // The mboxrd quoting adds one ">" in front of a body line that starts with "From ".
            Assert.Contains("\n>From here on & more\n", inbox);
            // Parsing gives back both messages, so the quoted line did not split a message in two.
            Assert.Equal(new[] { "Hello one", "Hello two" }, split(root + "/out/acc/INBOX/INBOX.mbox"));
            Assert.Equal(new[] { "Work three" }, split(root + "/out/acc/INBOX/Work/Work.mbox"));
            // Opening with FileShare.None fails while any handle on the file is open, so this
            // checks that the export closed its mbox.
            new FileStream(root + "/out/acc/INBOX/INBOX.mbox", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void ThunderbirdLaysOutSbdFoldersAndMboxFilesWithoutExtension()
        {
            string root = Tree.Make();

            Tree.Run("thunderbird", root + "/V10", root + "/out");

            // The Thunderbird layout is: the account as acc.sbd, mailboxes as files with no
            // extension, and subfolders inside INBOX.sbd.
            Assert.Equal(new[] { "Hello one", "Hello two" }, split(root + "/out/acc.sbd/INBOX"));
            Assert.Equal(new[] { "Work three" }, split(root + "/out/acc.sbd/INBOX.sbd/Work"));
        }

        [Fact]
        public void PstHoldsTheFoldersAndMessagesAndASecondExportAddsToIt()
        {
            string root = Tree.Make();

            Tree.Run("PST", root + "/V10", root + "/out");

            // Folders are directory entries, and messages are numbered from 1 within each folder.
            Assert.Equal(new[] { "acc/", "acc/INBOX/", "acc/INBOX/1.msg", "acc/INBOX/2.msg", "acc/INBOX/Work/", "acc/INBOX/Work/1.msg" }, entries(root + "/out/MineNixConvertedPST.pst"));

            Tree.Run("PST", root + "/V10", root + "/out");

            // The second run adds its three messages to the six existing entries, making 9. The
            // folder entries are not repeated.
            Assert.Equal(9, entries(root + "/out/MineNixConvertedPST.pst").Length);
            // The new INBOX messages are numbered after the existing ones, so they become 3.msg
            // and 4.msg.
            Assert.Contains("acc/INBOX/4.msg", entries(root + "/out/MineNixConvertedPST.pst"));
        }

        [Fact]
        public void ASingleMessageFileGoesToMineNixMboxAndAppleMailMessages()
        {
            string root = Tree.Make();
            // A single .emlx file is given as the source instead of a tree.
            string message = root + "/V10/acc/INBOX.mbox/Messages/2.emlx";

            Tree.Run("MBOX", message, root + "/mbox");
            Tree.Run("PST", message, root + "/pst");

            // The single message goes into MineNix.mbox at the output root.
            Assert.Equal(new[] { "Hello two" }, split(root + "/mbox/MineNix.mbox"));
            // In the PST it is put in an "AppleMail Messages" folder.
            Assert.Equal(new[] { "AppleMail Messages/", "AppleMail Messages/1.msg" }, entries(root + "/pst/MineNixConvertedPST.pst"));
        }
    }
}
