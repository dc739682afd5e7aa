/*
 * Lazily created single dispatcher for signed mail. Its only sub-handler is the inline one, so it
 * accepts only mail with the signed marker in the first body line.
 */
using System.Collections.Generic;

namespace ExGPG
{
    public class SignatureHandler : MultiHandler
    {
        private static SignatureHandler _instance;

        public static SignatureHandler Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SignatureHandler();
                return _instance;
            }
        }

        protected override IEnumerable<MailHandler> CreateHandlers()
        {
            yield return new InlineSignedHandler();
        }
    }
}
