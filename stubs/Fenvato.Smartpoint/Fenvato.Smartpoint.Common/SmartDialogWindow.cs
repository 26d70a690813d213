// Stand-in for the host's dialog window and its contract.
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartDialogWindow : ISmartpointWindow
    {
        event RoutedEventHandler Loaded;
        double MaxHeight { get; set; }
        bool IsVisible { get; }
        void Show();
        bool Activate();
        bool Focus();
        void HideFooter();
    }

    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        public void HideFooter()
        {
        }
    }
}
