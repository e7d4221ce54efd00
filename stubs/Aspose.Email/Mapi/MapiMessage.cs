// Stand-in for Aspose.Email's MapiMessage and MapiAttachment (no registry here serves Aspose.Email).
// Reads the Outlook-style properties from the MimeKit message behind a MailMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        internal MailMessage mail;

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage { mail = message };
        }

        /// <summary>
        /// The options are ignored in this stub, unlike Aspose.Email, which applies them in the
        /// conversion.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            return new MapiMessage { mail = message };
        }

        public string Subject
        {
            get { return mail.message.Subject; }
        }

        public string SenderSmtpAddress
        {
            get { return SenderEmailAddress; }
        }

        public string SenderEmailAddress
        {
            get { return mail.message.From.Mailboxes.Select(m => m.Address).FirstOrDefault(); }
        }

        public DateTime DeliveryTime
        {
            get { return mail.message.Date.LocalDateTime; }
        }

        public string Body
        {
            get
            {
                if (mail.message.TextBody != null || mail.message.HtmlBody == null)
                {
                    return mail.message.TextBody;
                }
                HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
                html.LoadHtml(mail.message.HtmlBody);
                return HtmlAgilityPack.HtmlEntity.DeEntitize(html.DocumentNode.InnerText);
            }
        }

        public string DisplayTo
        {
            get { return display(mail.message.To); }
        }

        public string DisplayCc
        {
            get { return display(mail.message.Cc); }
        }

        static string display(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
        }

        public List<MapiAttachment> Attachments
        {
            // Each read builds a new list, so attachments added to it are lost, unlike
            // Aspose.Email, whose collection belongs to the message.
            get { return mail.message.Attachments.OfType<MimePart>().Select(p => new MapiAttachment { part = p }).ToList(); }
        }
    }

    public class MapiAttachment
    {
        internal MimePart part;

        public string LongFileName
        {
            get { return part.FileName; }
        }

        public string DisplayName
        {
            get { return part.FileName; }
        }

        public string FileName
        {
            get { return part.FileName; }
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                part.Content.DecodeTo(stream);
            }
        }
    }

    public class MapiConversionOptions
    {
        public static MapiConversionOptions UnicodeFormat
        {
            get { return new MapiConversionOptions(); }
        }
    }
}
