/*
 * Closes the window hosting this control when the Escape key is pressed in it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for FileOperationUC.xaml
    /// </summary>
    public partial class FileOperationUC : UserControl
    {
        private Window _window;
        public FileOperationUC()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _window = Window.GetWindow(this);
            // The key handler is attached only when the control sits inside a window, and it
            // closes that same window.
            if (_window != null) _window.KeyDown += _window_KeyDown;
        }
        private void _window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _window.Close();
            }
        }
    }
}
