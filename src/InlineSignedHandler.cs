/*
 * Accepts a mail when the upper-cased first line of its body contains GpgConst.Signed, and
 * verifies the whole body as inline-signed text.
 */
using System;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG
{
    public class InlineSignedHandler : MailHandler
    {
        public override bool CanHandle(Outlook.MailItem item)
        {
            return Firstline(item.Body).ToUpperInvariant().Contains(GpgConst.Signed);
        }

        public override GpgOutput Handle(Outlook.MailItem item)
        {
            return Signature.Check(item.Body);
        }
    }
}
