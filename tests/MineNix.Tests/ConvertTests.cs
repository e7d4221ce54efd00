/*
 * Runs the program on the sample tree for the MSG, MHT, HTML and CSV types and reads each result
 * back. MSG goes through MsgKit's converter to EML, MHT through MimeKit, and HTML and CSV are read
 * as plain text. Each test builds its own temp tree with Tree.Make, so no test sees another's
 * output.
 */
using System.IO;
using System.Linq;
using MimeKit;
using Xunit;

namespace SylaTec.Tests
{
    public class ConvertTests
    {
        /// <summary>
        /// This is the output path of 1.emlx under the temp root, without an extension. It is made
        /// of the subject, the Date header's 05 Mar 2024 as 05-03-2024, and the index [0] of the
        /// first message.
        /// </summary>
        const string first = "/out/acc/INBOX/Hello one-05-03-2024[0]";

        [Fact]
        public void MsgReadsBackToTheSubjectAndAttachment()
        {
            string root = Tree.Make();

            Tree.Run("MSG", root + "/V10", root + "/out");

            // The MSG file is checked by converting it back to EML, because MimeMessage.Load
            // parses MIME and not .msg.
            MsgKit.Converter.ConvertMsgToEml(root + first + ".msg", root + "/back.eml");
            MimeMessage back = MimeMessage.Load(root + "/back.eml");
            Assert.Equal("Hello one", back.Subject);
            // Single() also asserts that 1.emlx's one attachment comes out exactly once.
            Assert.Equal("notes.txt", back.Attachments.OfType<MimePart>().Single().FileName);
        }

        [Fact]
        public void MhtIsMimeWithTheHeaderBlockAndBody()
        {
            string root = Tree.Make();

            Tree.Run("MHT", root + "/V10", root + "/out");

            MimeMessage mht = MimeMessage.Load(root + first + ".mht");
            Assert.IsType<MultipartRelated>(mht.Body);
            // The Cc header must appear in a table cell, HTML-escaped, with the display name in
            // quotes.
            Assert.Contains("<b>Cc:</b></td><td>&quot;Carol&quot; &lt;carol@example.com&gt;", mht.HtmlBody);
            // Each line break of the text body must come out as <br>.
            Assert.Contains("First body line<br>", mht.HtmlBody);
        }

        [Fact]
        public void HtmlHoldsHeaderAndBodyAndSavesTheAttachmentOnce()
        {
            string root = Tree.Make();

            Tree.Run("HTML", root + "/V10", root + "/out");

            string html = File.ReadAllText(root + first + ".html");
            Assert.Contains("<b>Subject:</b></td><td>Hello one", html);
            // The body's "&" must appear as "&amp;", so the body text is HTML-escaped.
            Assert.Contains("From here on &amp; more", html);
            // Comparing against a one-element array checks that the Attachments folder beside the
            // messages holds notes.txt and nothing else.
            Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles(root + "/out/acc/INBOX/Attachments").Select(Path.GetFileName));
        }

        [Fact]
        public void CsvHasAHeaderThenARowAMessage()
        {
            string root = Tree.Make();
            // Adds a fourth message to the Work subfolder. Its subject holds quotes and a comma,
            // which checks CSV quoting.
            Tree.Emlx(root + "/V10/acc/INBOX.mbox/Work.mbox/Messages/4.emlx", "Say \"hi\", please", "Body", false);

            Tree.Run("CSV", root + "/V10", root + "/out");

            // Three pieces after splitting on CRLF means a header and two rows, one for each INBOX
            // message, with no CRLF after the last row.
            string[] rows = File.ReadAllText(root + "/out/acc/INBOX/MineNix.csv").Split("\r\n");
            Assert.Equal(3, rows.Length);
            // The first row must start with U+FEFF, followed by the quoted column names.
            Assert.StartsWith("\uFEFF\"Date\",\"Subject\"", rows[0]);
            Assert.Contains("\"Hello one\",", rows[1]);
            // The expected row order is: From as a plain address, To and Cc as display names, then
            // attachments, each name followed by "; ".
            Assert.Contains("\"alice@example.com\",\"Bob\",\"Carol\",\"notes.txt; \"", rows[1]);
            Assert.Contains("\"Hello two\",", rows[2]);
            // The quotes inside the subject must be doubled. Work gets its own MineNix.csv,
            // separate from INBOX's.
            Assert.Contains("\"Say \"\"hi\"\", please\",", File.ReadAllText(root + "/out/acc/INBOX/Work/MineNix.csv"));
        }
    }
}
