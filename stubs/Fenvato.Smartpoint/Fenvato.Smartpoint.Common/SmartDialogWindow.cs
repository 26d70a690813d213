// Stand-in for the host's dialog window and its contract.
using System;
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartDialogWindow : ISmartpointWindow
    {
        ResizeMode ResizeMode { get; set; }
        string Title { get; set; }
        object Content { get; set; }
        SizeToContent SizeToContent { get; set; }
        Window Owner { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double MaxWidth { get; set; }
        double MaxHeight { get; set; }
        double MinWidth { get; set; }
        double MinHeight { get; set; }
        void Show();
        bool? ShowDialog();
        void HideFooter();
    }

    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        dynamic ISmartpointWindow.Visibility => Visibility;

        dynamic ISmartpointWindow.WindowStyle { get => WindowStyle; set => WindowStyle = value; }

        dynamic ISmartpointWindow.Owner { get => Owner; set => Owner = value; }

        event EventHandler ISmartpointWindow.Loaded
        {
            add => Loaded += value.Invoke;
            remove => Loaded -= value.Invoke;
        }

        public void HideFooter()
        {
        }
    }
}
