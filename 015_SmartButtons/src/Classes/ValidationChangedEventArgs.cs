/*
 * Immutable event data telling whether validation passed, together with the accompanying error
 * messages.
 */
using System;
using GongSolutions.Wpf.DragDrop;

namespace SmartButtons.Classes
{
    internal class ValidationChangedEventArgs : EventArgs
    {
        public ValidationChangedEventArgs(bool isValid, string[] errors)
        {
            Errors = errors;
            IsValid = isValid;
        }

        public string[] Errors { get; }

        public bool IsValid { get; }
    }
}
