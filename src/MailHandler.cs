/*
 * Base for mail handlers: a subclass reports whether it can process an Outlook mail item, then
 * processes it into a GpgOutput. Firstline gives subclasses the first non-blank, trimmed line of a
 * text.
 */
using System;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG
{
    public abstract class MailHandler
    {
        public abstract bool CanHandle(Outlook.MailItem item);

        public abstract GpgOutput Handle(Outlook.MailItem item);

        protected string Firstline(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // Only Environment.NewLine splits lines here, so a text that uses lone \n separators
            // stays one line.
            var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return
                lines.Select(x => x.Trim())
                .Where(x => !string.IsNullOrEmpty(x))
                .FirstOrDefault() ?? string.Empty;
        }
    }
}
