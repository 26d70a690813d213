/*
 * A custom exception type that has only a parameterless constructor.
 */
using System;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public class ValidationException : Exception
    {
        public ValidationException()
        {
        }
    }
}
