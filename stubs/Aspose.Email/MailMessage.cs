// Stand-in for Aspose.Email's MailMessage and save options (no registry here serves Aspose.Email).
// Parses .emlx/.eml files and writes EML, MSG, MHT and HTML through MimeKit, MsgKit and HtmlAgilityPack.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;

namespace Aspose.Email.Mime
{
}

namespace Aspose.Email
{
    public class MailMessage
    {
        internal MimeMessage message;

        public string Subject
        {
            get { return message.Subject; }
        }

        // An .emlx file is a line with the message's byte count, the message, then an XML property list.
        public static MailMessage Load(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            int start = 0;
            int length = data.Length;
            if (path.EndsWith(".emlx"))
            {
                start = Array.IndexOf(data, (byte)'\n') + 1;
                length = int.Parse(Encoding.ASCII.GetString(data, 0, start).Trim());
            }
            return new MailMessage { message = MimeMessage.Load(new MemoryStream(data, start, length)) };
        }

        public void Save(string path, SaveOptions options)
        {
            // MhtFormatOptions and CheckBodyContentEncoding are ignored in this stub, so the
            // header block is always written; Aspose.Email writes it only when WriteHeader is set.
            if (options is MhtSaveOptions)
            {
                string html = ToHtml();
                MultipartRelated related = new MultipartRelated();
                related.Add(new TextPart("html") { Text = html });
                foreach (MimePart part in message.BodyParts.OfType<MimePart>())
                {
                    if (part.ContentId != null && html.Contains("cid:" + part.ContentId))
                    {
                        related.Add(part);
                    }
                }
                MimeMessage mht = new MimeMessage();
                mht.From.AddRange(message.From);
                mht.To.AddRange(message.To);
                mht.Cc.AddRange(message.Cc);
                mht.Subject = message.Subject ?? "";
                mht.Date = message.Date;
                mht.Body = related;
                mht.WriteTo(path);
            }
            else if (options is HtmlSaveOptions)
            {
                // HtmlFormatOptions are ignored here too, and the header block is always written.
                File.WriteAllText(path, ToHtml(), Encoding.UTF8);
            }
            else if (options.format == "msg")
            {
                using (MemoryStream eml = new MemoryStream())
                using (FileStream msg = File.Create(path))
                {
                    message.WriteTo(eml);
                    eml.Position = 0;
                    MsgKit.Converter.ConvertEmlToMsg(eml, msg);
                }
            }
            else
            {
                message.WriteTo(path);
            }
        }

        // The header block that Outlook shows, then the body: its HTML, or its text escaped.
        internal string ToHtml()
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>\n<table>\n");
            string[,] header =
            {
                { "From", message.From.ToString() },
                { "Sent", message.Date.LocalDateTime.ToString("dddd, MMMM d, yyyy h:mm tt") },
                { "To", message.To.ToString() },
                { "Cc", message.Cc.ToString() },
                { "Subject", message.Subject }
            };
            for (int i = 0; i < header.GetLength(0); i++)
            {
                html.Append("<tr><td><b>" + header[i, 0] + ":</b></td><td>" + WebUtility.HtmlEncode(header[i, 1]) + "</td></tr>\n");
            }
            html.Append("</table>\n<hr>\n");
            if (message.HtmlBody != null)
            {
                HtmlAgilityPack.HtmlDocument body = new HtmlAgilityPack.HtmlDocument();
                body.LoadHtml(message.HtmlBody);
                HtmlAgilityPack.HtmlNode node = body.DocumentNode.SelectSingleNode("//body");
                html.Append(node != null ? node.InnerHtml : message.HtmlBody);
            }
            else
            {
                html.Append(WebUtility.HtmlEncode(message.TextBody ?? "").Replace("\r\n", "\n").Replace("\n", "<br>\n"));
            }
            return html.Append("\n</body></html>\n").ToString();
        }
    }

    public class SaveOptions
    {
        internal string format;

        public static SaveOptions DefaultEml
        {
            get { return new SaveOptions { format = "eml" }; }
        }

        public static SaveOptions DefaultMsg
        {
            get { return new SaveOptions { format = "msg" }; }
        }
    }

    [Flags]
    public enum MhtFormatOptions
    {
        WriteHeader = 1,
        DisplayAsOutlook = 2
    }

    [Flags]
    public enum HtmlFormatOptions
    {
        WriteHeader = 1,
        RenderCalendarEvent = 2
    }

    public class MhtSaveOptions : SaveOptions
    {
        public MhtFormatOptions MhtFormatOptions;
        public bool CheckBodyContentEncoding;
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public HtmlFormatOptions HtmlFormatOptions;
        public bool CheckBodyContentEncoding;
    }
}
