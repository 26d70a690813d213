// Stand-in for the host's window contracts: any Smartpoint window, and the dialog window plug-ins fill with their content.
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        void Close();
    }

    public interface ISmartDialogWindow : ISmartpointWindow
    {
        object Content { get; set; }
        SizeToContent SizeToContent { get; set; }
        ResizeMode ResizeMode { get; set; }
        Window Owner { get; set; }
        string Title { get; set; }
        void HideFooter();
        bool? ShowDialog();
    }

    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        public void HideFooter()
        {
        }
    }
}
