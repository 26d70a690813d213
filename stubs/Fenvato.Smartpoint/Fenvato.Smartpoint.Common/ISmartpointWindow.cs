// Stand-in for the host's contract of any Smartpoint window.
using System;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        string Name { get; }
        object Content { get; }
        bool IsActive { get; }
        event EventHandler ContentRendered;
        bool Activate();
        void Close();
    }
}
