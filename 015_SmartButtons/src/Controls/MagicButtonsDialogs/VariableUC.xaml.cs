/*
 * Stand-alone dialog that builds a <Variable> XML fragment from a name, a general-storage check
 * box and a value, hands it to SpeedListEditor.UpdateTextAction and closes its window. On load it
 * takes the host window, which every drag, resize and close handler uses, and hooks the window's
 * key presses so Escape closes and Return inserts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for VariableUC.xaml
    /// </summary>
    public partial class VariableUC : UserControl
    {
        /// <summary>
        /// Host window, set in uc_Loaded; the window handlers rely on that having run.
        /// </summary>
        Window w;
        public VariableUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Example: name "total", box checked and value " 5 " give &lt;Variable VarName="total"
        /// GeneralStorage="True"&gt;5&lt;/Variable&gt;; the value is trimmed but otherwise written
        /// as typed.
        /// </summary>
        void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            string txt = string.Empty;
            string isGeneralStorageVar = string.Empty;
            if (IsGeneralStorageVar.IsChecked.Value)
            {
                // Formatting the bool yields the text True.
                isGeneralStorageVar = string.Format(" GeneralStorage=\"{0}\"", true);
            }

            txt = "<Variable" + AddAttribute("VarName", varname.Text) + isGeneralStorageVar + ">" + value.Text.Trim()+"</Variable>";

            SpeedListEditor.UpdateTextAction(txt);
            CloseButton_Click(null, null);
        }

        /// <summary>
        /// Always emits the attribute: a null or whitespace value yields VarName="", so the element
        /// always carries a VarName. Values are trimmed and inserted without escaping.
        /// </summary>
        string AddAttribute(string attribute, string txt)
        {
            string val = txt?.Trim();
            string ret = string.Empty;

            if (!string.IsNullOrEmpty(val))
            {
                ret = " " + attribute + "=\"" + val + "\"";
            }
            else
            {
                ret = " " + attribute + "=\"\"";
            }
            return ret;
        }

        void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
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

        void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Close();
        }

        void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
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
        /// The null arguments resolve to the MouseButtonEventArgs overload, the more specific type,
        /// so this delegates to it rather than calling itself.
        /// </summary>
        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, null);
        }

        /// <summary>
        /// Loaded handler: focuses the name box, stores the host window in w and hooks the window's
        /// key presses.
        /// </summary>
        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(varname);

            w = Window.GetWindow(this);

            w.KeyDown += ComboBoxUC_KeyDown;
        }

        /// <summary>
        /// Escape closes the window; Return builds and inserts the fragment, which also closes the
        /// window.
        /// </summary>
        void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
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
