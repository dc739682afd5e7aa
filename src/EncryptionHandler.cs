/*
 * Lazily created single dispatcher for encrypted mail. It tries the attachment handler before the
 * inline one, so a mail that matches both is decrypted from its attachment.
 */
using System.Collections.Generic;
using ExGPG.Handlers;

namespace ExGPG
{
    public class EncryptionHandler : MultiHandler
    {
        private static EncryptionHandler _instance;

        public static EncryptionHandler Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new EncryptionHandler();
                return _instance;
            }
        }

        protected override IEnumerable<MailHandler> CreateHandlers()
        {
            yield return new AttachementEncryptedHandler();
            yield return new InlineEncryptedHandler();
        }
    }
}
