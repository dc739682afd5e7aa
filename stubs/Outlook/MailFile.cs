// The host stand-in's mail file: "From: Name <address>", "To:", "CC:", "Subject:", one "Attachment: FILE"
// line per attachment (relative to the mail file), a blank line, then the body.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public static class MailFile
    {
        public static MailItem Read(string path)
        {
            var mail = new MailItem { Path = path };
            var text = File.ReadAllText(path);
            var reader = new StringReader(text);
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                var colon = line.IndexOf(':');
                var value = line.Substring(colon + 1).Trim();
                switch (line.Substring(0, colon).ToLowerInvariant())
                {
                    case "from":
                        var open = value.IndexOf('<');
                        mail.SenderName = open < 0 ? value : value.Substring(0, open).Trim();
                        mail.SenderEmailAddress = open < 0 ? value : value.Substring(open + 1).TrimEnd('>');
                        break;
                    case "to": mail.To = value; break;
                    case "cc": mail.CC = value; break;
                    case "subject": mail.Subject = value; break;
                    case "attachment":
                        var file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), value);
                        mail.Attachments.Add(file, OlAttachmentType.olByValue, 1, Path.GetFileName(file));
                        break;
                }
            }
            mail.Body = reader.ReadToEnd();
            return mail;
        }

        public static string Format(MailItem mail)
        {
            var text = new StringBuilder();
            text.AppendLine("From: " + mail.SenderName + " <" + mail.SenderEmailAddress + ">");
            text.AppendLine("To: " + mail.To);
            text.AppendLine("CC: " + mail.CC);
            text.AppendLine("Subject: " + mail.Subject);
            foreach (Attachment attachment in mail.Attachments)
                text.AppendLine("Attachment: " + attachment.FileName);
            text.AppendLine();
            return text.Append(mail.Body).ToString();
        }

        public static void Write(MailItem mail, string path)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            foreach (Attachment attachment in mail.Attachments)
                attachment.SaveAsFile(Path.Combine(folder, attachment.FileName));
            File.WriteAllText(path, Format(mail));
        }
    }
}
