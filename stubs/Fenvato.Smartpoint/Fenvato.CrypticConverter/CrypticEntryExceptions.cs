// Stand-in for the host's cryptic-entry conversion errors.
using System;

namespace Fenvato.CrypticConverter
{
    public class UnsupportedCrypticEntryException : Exception
    {
        public UnsupportedCrypticEntryException(string message) : base(message)
        {
        }
    }

    public class InvalidCrypticEntryException : Exception
    {
        public InvalidCrypticEntryException(string message) : base(message)
        {
        }
    }
}
