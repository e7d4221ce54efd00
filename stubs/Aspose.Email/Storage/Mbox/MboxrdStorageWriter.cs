// Stand-in for Aspose.Email's MboxrdStorageWriter (no registry here serves Aspose.Email): writes the mboxrd format.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageWriter : IDisposable
    {
        Stream stream;
        bool leaveOpen;

        public MboxrdStorageWriter(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
        }

        // A "From <sender> <asctime date>" line, the message with LF line ends and every ">*From " line
        // quoted with one more ">", then a blank line.
        public void WriteMessage(MailMessage message)
        {
            string sender = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message).SenderEmailAddress ?? "MAILER-DAEMON";
            DateTime date = message.message.Date.UtcDateTime;
            string from = "From " + sender + " " + date.ToString("ddd MMM ", CultureInfo.InvariantCulture)
                + date.Day.ToString().PadLeft(2) + date.ToString(" HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n";

            MemoryStream body = new MemoryStream();
            message.message.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, body);
            string text = Encoding.Latin1.GetString(body.ToArray());
            text = Regex.Replace(text, "^(>*From )", ">$1", RegexOptions.Multiline);
            if (!text.EndsWith("\n"))
            {
                text += "\n";
            }

            byte[] bytes = Encoding.Latin1.GetBytes(from + text + "\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        public void Dispose()
        {
            if (!leaveOpen)
            {
                stream.Dispose();
            }
        }
    }
}
