// Stand-in for iText 7's layout (no registry here serves iText), over PDFsharp: draws a paragraph's text
// on a page where iText would put it, with the canvas's colour and opacity.
using iText.Kernel.Font;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharp.Drawing;

namespace iText.Layout
{
    public class Document
    {
        public Document(iText.Kernel.Pdf.PdfDocument pdfDoc)
        {
        }
    }

    public class Canvas
    {
        PdfCanvas canvas;

        public Canvas(PdfCanvas pdfCanvas, iText.Kernel.Pdf.PdfDocument pdfDocument, iText.Kernel.Geom.Rectangle rootArea)
        {
            canvas = pdfCanvas;
        }

        // x and y count from the page's bottom left, as in iText; PDFsharp counts from the top left.
        public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle)
        {
            SylaTec.DejaVuFontResolver.Use();
            PdfSharp.Pdf.PdfPage page = canvas.page.page;
            using (XGraphics gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
            {
                XFont font = new XFont(p.font.name, p.fontSize);
                XSize size = gfx.MeasureString(p.text, font);
                XColor color = XColor.FromArgb((int)(canvas.opacity * 255), canvas.fill.red, canvas.fill.green, canvas.fill.blue);
                gfx.DrawString(p.text, font, new XSolidBrush(color), new XRect(x - size.Width / 2, page.Height.Point - y, size.Width, size.Height), XStringFormats.TopLeft);
            }
            return this;
        }
    }
}

namespace iText.Layout.Element
{
    public class Paragraph
    {
        internal string text;
        internal PdfFont font;
        internal float fontSize = 12;

        public Paragraph(string text)
        {
            this.text = text;
        }

        public Paragraph SetFont(PdfFont font)
        {
            this.font = font;
            return this;
        }

        public Paragraph SetFontSize(float fontSize)
        {
            this.fontSize = fontSize;
            return this;
        }
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        CENTER
    }

    public enum VerticalAlignment
    {
        TOP
    }
}
