// Stand-in for Aspose.Words (no registry here serves it): reads HTML into text paragraphs with HtmlAgilityPack
// and writes them as UTF-8 text, as A4 PDF pages with PDFsharp (a plain stand-in for a renderer), or as an
// RTF document for SaveFormat.Doc (a plain stand-in: no served package writes Word 97 .doc).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Words.Lists
{
}

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Text,
        Pdf,
        Doc
    }

    public class LoadOptions
    {
        /// <summary>
        /// The encoding defaults to UTF-8 in this stub. In Aspose.Words it defaults to null, and
        /// the encoding is then detected from the document.
        /// </summary>
        public Encoding Encoding = Encoding.UTF8;
    }

    public class Document
    {
        static string[] blocks = { "p", "div", "table", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "hr", "pre", "blockquote", "body" };

        List<string> paragraphs = new List<string>();
        StringBuilder line = new StringBuilder();

        public Document(Stream stream, LoadOptions options)
        {
            stream.Position = 0;
            HtmlDocument html = new HtmlDocument();
            html.LoadHtml(new StreamReader(stream, options.Encoding).ReadToEnd());
            read(html.DocumentNode);
            end(false);
        }

        // Block elements and line breaks end a paragraph; script, style and head hold no text.
        void read(HtmlNode node)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    line.Append(Regex.Replace(HtmlEntity.DeEntitize(child.InnerText), @"\s+", " "));
                }
                else if (child.NodeType != HtmlNodeType.Element || child.Name == "script" || child.Name == "style" || child.Name == "head")
                {
                }
                else if (child.Name == "br")
                {
                    end(true);
                }
                else if (blocks.Contains(child.Name))
                {
                    end(false);
                    read(child);
                    end(false);
                }
                else
                {
                    read(child);
                    line.Append(child.Name == "td" ? " " : "");
                }
            }
        }

        void end(bool keepEmpty)
        {
            string text = line.ToString().Trim();
            if (text.Length > 0 || keepEmpty)
            {
                paragraphs.Add(text);
            }
            line.Clear();
        }

        public void Save(string path, SaveFormat format)
        {
            if (format == SaveFormat.Text)
            {
                // This stub ends each paragraph with "\n". Aspose.Words' text output ends
                // paragraphs with "\r\n" by default.
                File.WriteAllText(path, string.Join("\n", paragraphs) + "\n", Encoding.UTF8);
            }
            else if (format == SaveFormat.Doc)
            {
                StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\n");
                foreach (string p in paragraphs)
                {
                    foreach (char c in p)
                    {
                        rtf.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c > 127 ? "\\u" + (short)c + "?" : c.ToString());
                    }
                    rtf.Append("\\par\n");
                }
                File.WriteAllText(path, rtf.Append("}\n").ToString(), Encoding.ASCII);
            }
            else
            {
                savePdf(path);
            }
        }

        // A4 pages with 50 point margins; long lines wrap at spaces, a full page starts a new one.
        void savePdf(string path)
        {
            SylaTec.DejaVuFontResolver.Use();
            PdfDocument pdf = new PdfDocument();
            XFont font = new XFont("DejaVu Sans", 10);
            double height = 14;
            XGraphics gfx = null;
            double y = 0;
            foreach (string p in paragraphs.DefaultIfEmpty(""))
            {
                List<string> words = p.Split(' ').ToList();
                do
                {
                    if (gfx == null || y + height > 842 - 50)
                    {
                        PdfPage page = pdf.AddPage();
                        page.Size = PdfSharp.PageSize.A4;
                        gfx = XGraphics.FromPdfPage(page);
                        y = 50;
                    }
                    string text = words[0];
                    int n = 1;
                    while (n < words.Count && gfx.MeasureString(text + " " + words[n], font).Width <= 595 - 100)
                    {
                        text += " " + words[n++];
                    }
                    words.RemoveRange(0, n);
                    gfx.DrawString(text, font, XBrushes.Black, new XRect(50, y, 495, height), XStringFormats.TopLeft);
                    y += height;
                }
                while (words.Count > 0);
            }
            pdf.Save(path);
        }
    }
}
