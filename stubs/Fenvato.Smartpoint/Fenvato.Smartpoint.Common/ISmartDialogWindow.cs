// Stand-in for the host's dialog window contract.
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartDialogWindow
    {
        object Content { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double MaxWidth { get; set; }
        double MaxHeight { get; set; }
        double MinWidth { get; set; }
        double MinHeight { get; set; }
        ResizeMode ResizeMode { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        string Title { get; set; }

        void Show();
    }
}
