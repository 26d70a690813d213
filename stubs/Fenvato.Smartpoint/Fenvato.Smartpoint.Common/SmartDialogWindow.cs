// Stand-in for the host's dialog window and its contract.
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartDialogWindow : ISmartpointWindow
    {
        new ResizeMode ResizeMode { get; set; }
        new SizeToContent SizeToContent { get; set; }
        new Window Owner { get; set; }
        new WindowStartupLocation WindowStartupLocation { get; set; }
        event RoutedEventHandler Loaded;
        double MaxHeight { get; set; }
        bool IsVisible { get; }
        void Show();
        bool Focus();
        void HideFooter();
    }

    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        object ISmartpointWindow.ResizeMode { get => ResizeMode; set => ResizeMode = (ResizeMode)value; }

        object ISmartpointWindow.SizeToContent { get => SizeToContent; set => SizeToContent = (SizeToContent)value; }

        object ISmartpointWindow.Owner { get => Owner; set => Owner = (Window)value; }

        object ISmartpointWindow.WindowStartupLocation { get => WindowStartupLocation; set => WindowStartupLocation = (WindowStartupLocation)value; }

        public void HideFooter()
        {
        }
    }
}
