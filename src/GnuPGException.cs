/*
 * An Exception subclass that adds nothing beyond carrying a message.
 */
using System;

namespace ExGPG
{
    public class GnuPGException : Exception
    {
        public GnuPGException(string message)
            : base(message)
        {
        }
    }
}
