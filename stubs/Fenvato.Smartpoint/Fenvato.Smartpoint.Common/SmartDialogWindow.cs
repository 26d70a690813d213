// Stand-in for the host's dialog window and its contract.
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartDialogWindow
    {
        ResizeMode ResizeMode { get; set; }
        string Title { get; set; }
        object Content { get; set; }
        SizeToContent SizeToContent { get; set; }
        Window Owner { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        bool? ShowDialog();
        void Close();
    }

    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
    }
}
