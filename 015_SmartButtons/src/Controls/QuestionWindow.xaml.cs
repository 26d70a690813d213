/*
 * Handlers for a custom-chrome window: cancel and close buttons, a maximize toggle, header
 * dragging and double-click maximizing, all acting on w rather than on this instance.
 */
using System.Windows;
using System.Windows.Input;

namespace SmartButtons.Controls
{
    /// <summary>
    ///     Interaction logic for QuestionWindow.xaml
    /// </summary>
    public partial class QuestionWindow : Window
    {
        public QuestionWindow()
        {
            this.InitializeComponent();
        }

        #region Moving Button

        /// <summary>
        /// Hides rather than closes, both here and in the close handler.
        /// </summary>
        private void Cancel_ButtonClisk(object sender, RoutedEventArgs e)
        {
            w.Hide();
        }

        #endregion

        #region MoveAndMaxMin

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Hide();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            // Maximized goes back to Normal; Normal or Minimized becomes Maximized.
            if (w.WindowState == WindowState.Maximized)
                w.WindowState = WindowState.Normal;
            else
                w.WindowState = WindowState.Maximized;
        }

        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            // Single clicks are ignored; only a ClickCount of 2 toggles the state.
            if (e.ClickCount == 2)
            {
                if (w.WindowState == WindowState.Maximized) w.WindowState = WindowState.Normal;
                else w.WindowState = WindowState.Maximized;
            }
        }

        #endregion
    }
}
