/*
 * Builds a GetString element for the speed-list editor in one of two modes and closes the hosting
 * window once the text is inserted. In regex mode the pattern is wrapped in CDATA, and the
 * first-match and single-line options become attributes only when checked. Otherwise column,
 * length and either a row number or a row search text become attributes. The hosting window is
 * looked up in the Loaded handler, which the window handlers depend on.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public partial class GetStringUC : UserControl
    {
        Window w;

        public GetStringUC()
        {
            InitializeComponent();
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // Decides whether the row is given by number or found by content; in the content case
            // the row spin box is not required.
            bool isRowNumberByContent = rowNumberByContent.IsChecked ?? false;
            string xmlLine = string.Empty;
            if (regexChB.IsChecked ?? false)
            {
                // Checked options read as "True" from bool?.ToString, so a ticked first-match box
                // adds FirstMatch="True" and unticked ones add nothing. CDATA keeps characters
                // such as < or & in the pattern from being read as markup.
                xmlLine = "<GetString"
                        + AddAttribute("VarName", varname.Text)
                        + (regexSingleMatchChB.IsChecked ?? false ? AddAttribute("FirstMatch", regexSingleMatchChB.IsChecked.ToString()) : string.Empty)
                        + (regexSingleLineMatchChB.IsChecked ?? false ? AddAttribute("SingleLine", regexSingleLineMatchChB.IsChecked.ToString()) : string.Empty)
                        + "><![CDATA["
                        + regexSearch.Text.Trim()
                        + "]]></GetString>";
            }
            else
            {
                // An IntegerUpDown cleared to null is reported instead of read; Minimum keeps any
                // set value at 1 or more.
                if (!column.Value.HasValue || (!isRowNumberByContent && !row.Value.HasValue) || !lenght.Value.HasValue)
                {
                    MessageBox.Show("Column, row and length must have a value.");
                    return;
                }

                // For name "v", column 3, row 2 and length 5 this yields <GetString VarName="v"
                // Column="3" Row="2" Length="5"/>. An empty name or row search text leaves that
                // attribute out.
                xmlLine = "<GetString"
                + AddAttribute("VarName", varname.Text)
                + AddAttribute("Column", column.Value.Value.ToString())
                + (isRowNumberByContent ? AddAttribute("RowSearch", rowSearch.Text) : AddAttribute("Row", row.Value.Value.ToString()))
                + AddAttribute("Length", lenght.Value.Value.ToString())
                + "/>";
            }

            SpeedListEditor.UpdateTextAction(xmlLine);
            CloseButton_Click(null, null);
        }

        private string AddAttribute(string attribute, string txt)
        {
            // The null-conditional call means a null text gives no attribute, just like empty or
            // whitespace-only text.
            string trimmed = txt?.Trim();

            return !string.IsNullOrEmpty(trimmed) ? (" " + attribute + "=\"" + trimmed + "\"") : string.Empty;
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

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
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

        /// <summary>
        /// The null arguments bind to the more specific MouseButtonEventArgs overload, so this
        /// forwards to the method that closes the window rather than calling itself.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, null);
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            w = Window.GetWindow(this);
            w.KeyDown += ComboBoxUC_KeyDown;
        }

        /// <summary>
        /// Escape closes the window and Return runs the full insert, wherever focus is in the
        /// window.
        /// </summary>
        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }

            if (e.Key == Key.Return)
            {
                this.InsertCode_ButtonClisk(null, null);
            }
        }

        private void NavigateToUrl(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops further handling of the navigation once the link has
            // been passed to Process.Start.
            e.Handled = true;
        }
    }
}
