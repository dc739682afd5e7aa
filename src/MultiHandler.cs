/*
 * Composite mail handler that builds its sub-handler list once, in the constructor, and consults
 * the handlers in list order. CanHandle is true when any sub-handler accepts the mail. Handle runs
 * only the first sub-handler that accepts it, and throws ArgumentException when none does.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG
{
    public abstract class MultiHandler : MailHandler
    {
        private List<MailHandler> _handlers;

        protected abstract IEnumerable<MailHandler> CreateHandlers();

        public MultiHandler()
        {
            _handlers = new List<MailHandler>(CreateHandlers());
        }
        
        public override bool CanHandle(Outlook.MailItem item)
        {
            return _handlers.Any(h => h.CanHandle(item));
        }

        public override GpgOutput Handle(Outlook.MailItem item)
        {
            foreach (var handler in _handlers)
            {
                if (handler.CanHandle(item))
                    return handler.Handle(item);
            }
            throw new ArgumentException("Cannot handle this.");
        }
    }
}
