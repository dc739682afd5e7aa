/*
 * Handles mail whose encrypted content arrives as an attachment. It matches attachments by exact
 * filename against Constants.GpgMimeFilenames, saves the first match to a tick-prefixed temporary
 * file, decrypts that file and deletes the copy.
 */
using System;
using System.Linq;
using System.IO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG.Handlers
{
    public class AttachementEncryptedHandler : MailHandler
    {
        public override bool CanHandle(Outlook.MailItem item)
        {
            return item.Attachments.Cast<Outlook.Attachment>().Any(a => Constants.GpgMimeFilenames.Contains(a.FileName));
        }

        public override GpgOutput Handle(Outlook.MailItem item)
        {
            // Handle expects CanHandle to have returned true, so at least one attachment matches
            // here.
            var attachment = item.Attachments.Cast<Outlook.Attachment>().Where(a => Constants.GpgMimeFilenames.Contains(a.FileName)).FirstOrDefault();
            var tempFilename = Path.Combine(Path.GetTempPath(), DateTime.Now.Ticks + "_" + Path.GetFileName(attachment.FileName));
            attachment.SaveAsFile(tempFilename);
            var output = Encryption.DecryptFile(tempFilename);
            File.Delete(tempFilename);
            return output;
        }
    }
}
