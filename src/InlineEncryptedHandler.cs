/*
 * Treats a mail as inline encrypted when its body's first line, upper-cased, contains
 * GpgConst.Crypted, and decrypts the whole body through Encryption.DecryptText.
 */
using System;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG.Handlers
{
    public class InlineEncryptedHandler : MailHandler
    {
        public override bool CanHandle(Outlook.MailItem item)
        {
            return Firstline(item.Body).ToUpperInvariant().Contains(GpgConst.Crypted);
        }

        public override GpgOutput Handle(Outlook.MailItem item)
        {
            return Encryption.DecryptText(item.Body);
        }
    }
}
