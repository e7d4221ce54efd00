/*
 * Checks the EML output layout, the skipping of empty messages, the naming rules, the demo limit
 * of messages per folder, and the exit codes. Parallel test runs are turned off for the whole
 * assembly. This matters here because NamingRules sets the static variables.nameType and every
 * other test runs Program.Main in the same process.
 */
using System.IO;
using System.Linq;
using MimeKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SylaTec.Tests
{
    public class ExportTests
    {
        [Fact]
        public void EmlExportWritesEachMailboxIntoItsFolder()
        {
            string root = Tree.Make();
            // Adds a mailbox with a long Cyrillic subject. "Отчёт за квартал " has 17 characters,
            // so the subject is 153 characters long, and only one file may come out for it.
            Tree.Emlx(root + "/V10/acc/Long.mbox/Messages/5.emlx", string.Concat(Enumerable.Repeat("Отчёт за квартал ", 9)), "Body", false);

            // The type is accepted in lower case, and a successful run exits with 0.
            Assert.Equal(0, Tree.Run("eml", root + "/V10", root + "/out"));

            string[] inbox = Directory.GetFiles(root + "/out/acc/INBOX").OrderBy(f => f).ToArray();
            // Names are the subject, then the date, then the message's index in the folder.
            Assert.Equal(new[] { "Hello one-05-03-2024[0].eml", "Hello two-05-03-2024[1].eml" }, inbox.Select(Path.GetFileName));
            Assert.Equal("Hello one", MimeMessage.Load(inbox[0]).Subject);
            Assert.Equal("Work three", MimeMessage.Load(Directory.GetFiles(root + "/out/acc/INBOX/Work").Single()).Subject);
            // The V10 level is not mirrored in the output, and the empty Drafts mailbox gets no
            // folder.
            Assert.False(Directory.Exists(root + "/out/V10"));
            Assert.False(Directory.Exists(root + "/out/acc/Drafts"));
            // The ".mbox" suffix is dropped: Long.mbox becomes the Long folder.
            Assert.Single(Directory.GetFiles(root + "/out/acc/Long"));
        }

        [Fact]
        public void AnEmptyMessageIsSkipped()
        {
            string root = Tree.Make();
            // An empty .emlx file is placed among the INBOX messages.
            File.WriteAllText(root + "/V10/acc/INBOX.mbox/Messages/0.emlx", "");

            Tree.Run("EML", root + "/V10", root + "/out");

            // Only the two real messages come out, and the empty one does not stop the run.
            Assert.Equal(2, Directory.GetFiles(root + "/out/acc/INBOX").Length);
        }

        [Fact]
        public void NamingRules()
        {
            System.DateTime date = new System.DateTime(2024, 3, 5, 10, 20, 30);

            variables.nameType = 0;
            // With nameType 0 the name is subject-dd-MM-yyyy. A subject of 100 characters is cut
            // to 49.
            Assert.Equal("Subj-05-03-2024", Export.get_email_file_name("a@b.c", "Subj", date, 10, 5, 0));
            Assert.Equal(new string('s', 49) + "-05-03-2024", Export.get_email_file_name("a@b.c", new string('s', 100), date, 200, 10, 0));
            variables.nameType = 1;
            // With nameType 1 the name is sender-subject-yyyy-MM-dd.
            Assert.Equal("a@b.c-Subj-2024-03-05", Export.get_email_file_name("a@b.c", "Subj", date, 10, 5, 0));
            variables.nameType = 3;
            // With nameType 3 the name is dd-MM-yyyy-sender-subject.
            Assert.Equal("05-03-2024-a@b.c-Subj", Export.get_email_file_name("a@b.c", "Subj", date, 10, 5, 0));
            variables.nameType = 9;
            // An unknown nameType gives an empty name.
            Assert.Equal("", Export.get_email_file_name("a@b.c", "Subj", date, 10, 5, 0));
        }

        [Fact]
        public void TheDemoExportsTwentyFiveMessagesAFolder()
        {
            string root = Tree.Make();
            // Messages 4 to 27 add 24 to INBOX's 2, making 26, of which only 25 may be exported.
            for (int i = 4; i <= 27; i++)
            {
                Tree.Emlx(root + "/V10/acc/INBOX.mbox/Messages/" + i + ".emlx", "More " + i, "Body", false);
            }

            Tree.Run("EML", root + "/V10", root + "/out");

            Assert.Equal(25, Directory.GetFiles(root + "/out/acc/INBOX").Length);
        }

        [Fact]
        public void AnUnknownTypeIsAUsageError()
        {
            string root = Tree.Make();

            // An unknown type exits with 2 and creates no output folder, so the type is checked
            // before anything is written.
            Assert.Equal(2, Tree.Run("ZIP", root + "/V10", root + "/out"));
            Assert.False(Directory.Exists(root + "/out"));
        }
    }
}
