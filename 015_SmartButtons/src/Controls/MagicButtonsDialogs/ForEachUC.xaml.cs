/*
 * Builds a ForEach snippet for the speed-list editor from the dialog's fields, then closes the
 * hosting window. In for-loop mode the start, end and step fields must each be an integer or a
 * bracketed variable, and they become attributes of a ForStatement element. Otherwise the
 * elements-list text is wrapped in an ElementsList element. The action text and the EasyMode flag
 * go into an Action element, and the whole string is passed to SpeedListEditor.UpdateTextAction.
 * The window field is set only in the Loaded handler, so every window handler depends on Loaded
 * having run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public partial class ForEachUC : UserControl
    {
        /// <summary>
        /// Hosting window, looked up in uc_Loaded; drag, maximize, close and the key handler all
        /// act on it.
        /// </summary>
        Window w;

        public ForEachUC()
        {
            InitializeComponent();
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            string attributes;

            // A null IsChecked counts as unchecked, so the elements-list branch is taken.
            if (RadioForLoop.IsChecked ?? false)
            {
                if (string.IsNullOrEmpty(StartNumber.Text))
                {
                    UIHelper.Instance.ShowMessageBox(
                        "Northwind Smart Buttons message",
                        new System.Collections.Generic.List<string> { "Start Number value is required." },
                        MessageBoxImage.Warning);
                    StartNumber.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(EndNumber.Text))
                {
                    UIHelper.Instance.ShowMessageBox(
                        "Northwind Smart Buttons message",
                        new System.Collections.Generic.List<string> { "End Number value is required." },
                        MessageBoxImage.Warning);
                    EndNumber.Focus();
                    return;
                }

                // Only start and end were checked for emptiness above. An empty Step still fails
                // ValidateField, because an empty string is neither bracketed nor an integer, so
                // Step is effectively required too.
                if (!ValidateField(StartNumber.Text))
                {
                    StartNumber.Focus();
                    return;
                }

                if (!ValidateField(EndNumber.Text))
                {
                    EndNumber.Focus();
                    return;
                }

                if (!ValidateField(Step.Text))
                {
                    Step.Focus();
                    return;
                }

                // With start "1", end "[n]" and step "2" this yields <ForStatement
                // StartNumber="1"  EndNumber="[n]"  Step="2" />, with doubled spaces because
                // AddAttribute adds its own leading space.
                attributes = "<ForStatement " +
                        AddAttribute("StartNumber", StartNumber.Text) + " " +
                        AddAttribute("EndNumber", EndNumber.Text) + " " +
                        AddAttribute("Step", Step.Text) +
                        " />";
            }
            else
            {
                attributes = "<ElementsList>" + ElementsList.Text.Trim() + "</ElementsList>";
            }

            // EasyMode appears only when the box is ticked, because AddTrueFalseAttribute drops
            // the "False" string.
            SpeedListEditor.UpdateTextAction(
                "<ForEach>" + attributes +
                "<Action" + AddTrueFalseAttribute("EasyMode", easyMode.IsChecked.Value.ToString()) + ">" +
                ActionText.Text.Trim() +
                "</Action></ForEach>");
            // Closes only after the text reaches the editor; any validation failure above returns
            // earlier and leaves the dialog open.
            CloseButton_Click(null, null);
        }

        private bool ValidateField(string value)
        {
            // Text in square brackets is taken as a variable without checking what is inside.
            // Anything else must parse as an int, so "1.5" or "" is rejected with a warning.
            if (!(value.StartsWith("[") && value.EndsWith("]")))
            {
                if (!int.TryParse(value, out _))
                {
                    UIHelper.Instance.ShowMessageBox(
                        "Northwind Smart Buttons message",
                        new System.Collections.Generic.List<string> { "Either a variable or a number is allowed." },
                        MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        private string AddAttribute(string attribute, string txt)
        {
            // Null, empty or whitespace-only input gives no attribute; otherwise it returns a
            // leading space, the name and the trimmed value in double quotes.
            if (string.IsNullOrEmpty(txt))
            {
                return string.Empty;
            }

            string trimmed = txt.Trim();

            return !string.IsNullOrEmpty(trimmed) ? (" " + attribute + "=\"" + trimmed + "\"") : string.Empty;
        }

        private string AddTrueFalseAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return string.Empty;
            }

            string trimmed = txt.Trim();

            // The "false" test ignores case, so bool.ToString output "False" yields nothing and
            // "True" yields EasyMode="True".
            return (!string.IsNullOrEmpty(trimmed) && trimmed.ToLower() != "false") ? (" " + attribute + "=\"" + trimmed + "\"") : string.Empty;
        }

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

        private void CloseButton_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            w.Close();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (w.WindowState == WindowState.Maximized)
            {
                w.WindowState = WindowState.Normal;
                return;
            }

            w.WindowState = WindowState.Maximized;
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(ElementsList);

            // Key handling is subscribed on the window rather than the control, so Escape and
            // Return work wherever focus is in the window.
            w = Window.GetWindow(this);
            w.KeyDown += ComboBoxUC_KeyDown;

            w.MaxHeight = 600;

            // NaN is WPF's Auto size, so the action box sizes to its content instead of keeping a
            // fixed height.
            ActionText.Height = double.NaN;
        }

        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window; Return runs the same path as the insert button, including
            // validation.
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }

            if (e.Key == Key.Return)
            {
                this.InsertCode_ButtonClisk(null, null);
            }
        }

        private void CloseLabel_Click(object sender, MouseButtonEventArgs e)
        {
            CloseButton_Click(null, null);
        }
    }
}
