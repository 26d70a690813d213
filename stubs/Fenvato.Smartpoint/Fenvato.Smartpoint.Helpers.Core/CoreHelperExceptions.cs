// Stand-in for the host's error of a failed host request.
using System;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class CoreHelperException : Exception
    {
        public CoreHelperException(string message) : base(message)
        {
        }
    }
}
