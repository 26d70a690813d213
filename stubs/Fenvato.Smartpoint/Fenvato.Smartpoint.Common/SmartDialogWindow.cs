// Stand-in for the host's dialog window and its contract.
using System;
using System.Windows;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartDialogWindow : ISmartpointWindow
    {
        new ResizeMode ResizeMode { get; set; }
        string Title { get; set; }
        object Content { get; set; }
        new SizeToContent SizeToContent { get; set; }
        Window Owner { get; set; }
        new WindowStartupLocation WindowStartupLocation { get; set; }
        bool IsVisible { get; }
        double Width { get; set; }
        double Height { get; set; }
        double MaxWidth { get; set; }
        double MaxHeight { get; set; }
        double MinWidth { get; set; }
        double MinHeight { get; set; }
        void Show();
        bool? ShowDialog();
        void HideFooter();
        string SmartWindowID { get; }
        new string Name { get; set; }
        WindowState WindowState { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        double ActualWidth { get; }
        System.Windows.Threading.Dispatcher Dispatcher { get; }
        System.Windows.Media.ImageSource Icon { get; set; }
        bool? DialogResult { get; set; }
        bool ShowInTaskbar { get; set; }
        event EventHandler Closed;
        event System.ComponentModel.CancelEventHandler Closing;
        event System.Windows.Input.KeyEventHandler KeyDown;
        event SizeChangedEventHandler SizeChanged;
        object TryFindResource(object resourceKey);
        bool MoveFocus(System.Windows.Input.TraversalRequest request);
        void Hide();
    }

    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        /// <summary>The id the host made the window with (kept in Tag).</summary>
        public string SmartWindowID => Tag as string;

        dynamic ISmartpointWindow.Visibility => Visibility;

        dynamic ISmartpointWindow.WindowStyle { get => WindowStyle; set => WindowStyle = value; }

        dynamic ISmartpointWindow.Owner { get => Owner; set => Owner = value; }

        dynamic ISmartpointWindow.ResizeMode { get => ResizeMode; set => ResizeMode = value; }

        dynamic ISmartpointWindow.SizeToContent { get => SizeToContent; set => SizeToContent = value; }

        dynamic ISmartpointWindow.WindowStartupLocation { get => WindowStartupLocation; set => WindowStartupLocation = value; }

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
