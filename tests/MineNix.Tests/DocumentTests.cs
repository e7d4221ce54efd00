/*
 * Runs the program for the PDF, DOC and TXT types on the sample tree. PDFs are read with PdfPig
 * for their page text and embedded files, and the DOC and TXT results are read as strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xunit;

namespace SylaTec.Tests
{
    public class DocumentTests
    {
        const string first = "/out/acc/INBOX/Hello one-05-03-2024[0]";

        [Fact]
        public void PdfShowsTheBodyAndTheWatermarkOnEveryPage()
        {
            string root = Tree.Make();
            // Adds an 80-line message to INBOX, long enough that its PDF must run onto more than
            // one page.
            Tree.Emlx(root + "/V10/acc/INBOX.mbox/Messages/4.emlx", "Long", string.Join("\n", Enumerable.Range(1, 80).Select(i => "Line " + i)), false);

            Tree.Run("PDF", root + "/V10", root + "/out");

            using (PdfDocument pdf = PdfDocument.Open(root + first + ".pdf"))
            {
                Assert.Contains("First body line", pdf.GetPage(1).Text);
            }
            // This message's name ends in [2] because it is INBOX's third message, after 1.emlx
            // and 2.emlx.
            using (PdfDocument pdf = PdfDocument.Open(root + "/out/acc/INBOX/Long-05-03-2024[2].pdf"))
            {
                Assert.True(pdf.NumberOfPages > 1);
                // The watermark must be on every page, not only the first.
                Assert.All(pdf.GetPages(), page => Assert.Contains("MineNix Demo Version", page.Text));
                Assert.Contains("Line 80", pdf.GetPage(pdf.NumberOfPages).Text);
            }
        }

        [Fact]
        public void PdfWithEmbedHoldsTheAttachmentOnce()
        {
            string root = Tree.Make();

            Tree.Run("PDF", root + "/V10", root + "/out", "--embed");

            using (PdfDocument pdf = PdfDocument.Open(root + first + ".pdf"))
            {
                // With --embed, the attachment must be inside the PDF as an embedded file.
                Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out IReadOnlyList<EmbeddedFile> files));
                // The MIME part holds "attached notes" followed by a line end. That line end
                // belongs to the boundary, so the embedded bytes are exactly "attached notes".
                Assert.Equal("attached notes", System.Text.Encoding.UTF8.GetString(files.Single().Bytes.ToArray()));
            }
            // With --embed, no Attachments folder may be written beside the messages.
            Assert.False(Directory.Exists(root + "/out/acc/INBOX/Attachments"));
        }

        [Fact]
        public void DocIsRtfWithTheBody()
        {
            string root = Tree.Make();

            Tree.Run("DOC", root + "/V10", root + "/out");

            string rtf = File.ReadAllText(root + first + ".doc");
            Assert.StartsWith("{\\rtf1", rtf);
            // Each body line must become its own RTF paragraph, ended by \par. "&" needs no escape
            // in RTF, so it appears as is.
            Assert.Contains("First body line\\par\nFrom here on & more\\par", rtf);
        }

        [Fact]
        public void TxtHoldsTheHeaderAndBodyWithoutTags()
        {
            string root = Tree.Make();

            Tree.Run("TXT", root + "/V10", root + "/out");

            string text = File.ReadAllText(root + first + ".txt");
            // The header lines and body lines must follow each other with single "\n" line ends.
            Assert.Contains("Cc: \"Carol\" <carol@example.com>\nSubject: Hello one\nFirst body line\nFrom here on & more\n", text);
            Assert.DoesNotContain("<b>", text);
        }
    }
}
