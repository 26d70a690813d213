// Stand-in for the host's contract of any Smartpoint window. Its WPF settings (resize mode, sizing, owner, start
// location) pass as object so that plain windows implementing it load where WPF does not run.
using System;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        string Name { get; }
        string Title { get; set; }
        object Content { get; set; }
        bool IsActive { get; }
        object ResizeMode { get; set; }
        object SizeToContent { get; set; }
        object Owner { get; set; }
        object WindowStartupLocation { get; set; }
        event EventHandler ContentRendered;
        bool Activate();
        bool? ShowDialog();
        void Close();
    }
}
