using System;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG
{
    public class InlineSignedHandler : MailHandler
    {
        public override bool CanHandle(Outlook.MailItem item)
        {
            return Firstline(item.Body).ToUpperInvariant().Contains("BEGIN PGP SIGNED MESSAGE");
        }

        public override GpgOutput Handle(Outlook.MailItem item)
        {
            var result = Signature.Check(item.Body);
            return result;
        }
    }
}
