/*
 * Builds a `<ShowMessage>` markup fragment from the dialog's message text box and its two check
 * boxes, hands it to SpeedListEditor.UpdateTextAction, then closes the hosting window. The host
 * window is captured when the control loads, and its KeyDown is hooked so Enter inserts the code
 * and Escape closes. The title-bar handlers drag, maximize, restore and close that same window. An
 * attribute is written only when its value is non-blank and not "false".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for ShowMessageUC.xaml
    /// </summary>
    public partial class ShowMessageUC : UserControl
    {
        /// <summary>
        /// Hosting window, found in uc_Loaded; every title-bar and close handler depends on it
        /// being set there first.
        /// </summary>
        private Window w;
        public ShowMessageUC()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------------------------------------------------
        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // ClearScreen is only considered when ShowInTerminal is checked, because passing ""
            // makes AddTrueFalseAttribute emit nothing. For example, with both boxes checked and
            // text " Hi ", this gives `<ShowMessage ShowInTerminal="True"
            // ClearScreen="True">Hi</ShowMessage>`; with neither checked it gives
            // `<ShowMessage>Hi</ShowMessage>`.
            var content = "<ShowMessage" + AddTrueFalseAttribute("ShowInTerminal", inTerminal.IsChecked.Value.ToString()) +
                          AddTrueFalseAttribute("ClearScreen", inTerminal.IsChecked.Value ? clearScreen.IsChecked.Value.ToString() : "") +
                          ">" + messageText.Text.Trim() + "</ShowMessage>";

            SpeedListEditor.UpdateTextAction(content);

            // The mouse-event overload ignores its arguments, so nulls are enough to close the
            // window.
            CloseButton_Click(null, null);
        }

        //---------------------------------------------------------------------------------------------------------
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            string newTxt = txt.Trim();

            if (!string.IsNullOrEmpty(newTxt))
            {
                return " " + attribute + "=\"" + newTxt + "\"";
            }

            return "";
        }

        /// <summary>
        /// Compares the trimmed value to "false" without regard to case, so bool.ToString() output
        /// "False" yields "" while "True" yields ` ShowInTerminal="True"`.
        /// </summary>
        private string AddTrueFalseAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            string newTxt = txt.Trim();

            if (!string.IsNullOrEmpty(newTxt) && newTxt.ToLower() != "false")
            {
                return " " + attribute + "=\"" + newTxt + "\"";
            }

            return "";
        }

        #region Title Bar manipulations

        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (w.WindowState == WindowState.Maximized)
                {
                    w.WindowState = WindowState.Normal;
                }
                else
                {
                    w.WindowState = WindowState.Maximized;
                }
            }
        }

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Close();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (w.WindowState == WindowState.Maximized)
            {
                w.WindowState = WindowState.Normal;
            }
            else
            {
                w.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Forwards the routed click to the mouse overload, so both close paths share one
        /// implementation.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, null);
        }

        #endregion

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(messageText);
            w = Window.GetWindow(this);
            // Hooking the window rather than the control lets Enter and Escape work wherever focus
            // sits inside the dialog.
            w.KeyDown += new KeyEventHandler(ComboBoxUC_KeyDown);
        }

        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }

            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }
    }
}
