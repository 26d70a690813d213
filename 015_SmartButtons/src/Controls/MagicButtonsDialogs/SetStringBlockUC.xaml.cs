/*
 * Turns the entries in SetStringVM.SetStringItemsOC into one SetStringBlock element with a
 * SetString child per entry, inserts it into the speed list editor and closes the hosting window.
 * Each child carries its row, column and text. The block carries optional Enter-click column and
 * line numbers taken from the submitColumn and submitLine controls. Dragging, maximizing, closing
 * and the Enter and Escape keys work as in the sibling dialogs, acting on the window captured on
 * Loaded.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using SmartButtons.ViewModels;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for SetStringUC.xaml
    /// </summary>
    public partial class SetStringBlockUC : UserControl
    {
        private Window w;

        public SetStringBlockUC()
        {
            InitializeComponent();
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // Builds one line per entry, in collection order, each ending with CRLF.
            var setStringAttr = "";
            foreach (var item in SetStringVM.SetStringItemsOC)
            {
                // Row and Column are ints, so they are always written, including 0. Text is
                // dropped when it is null or blank. For example, row 3, column 5 and text abc give
                // <SetString Row="3" Column="5" Text="abc"/>.
                setStringAttr += "<SetString" + AddAttribute("Row", item.Row.ToString()) +
                                 AddAttribute("Column", item.Column.ToString()) +
                                 AddAttribute("Text", item.StringItem) + "/>\r\n";
            }
            // When a control has no value, ?.ToString() yields null and AddAttribute omits that
            // attribute. An empty collection still produces a block that holds only the line break
            // after the opening tag.
            var setStringBlockAttr = "<SetStringBlock" + AddAttribute("EnterClickColumnNumber", submitColumn.Value?.ToString()) +
                 AddAttribute("EnterClickLineNumber", submitLine.Value?.ToString()) + ">\r\n"
                 + setStringAttr + "</SetStringBlock>";

            SpeedListEditor.UpdateTextAction(setStringBlockAttr);
            this.CloseButton_Click(null, (MouseButtonEventArgs)null);
        }

        /// <summary>
        /// Null, empty or whitespace-only input returns an empty string, so the attribute is
        /// omitted. Otherwise it returns a leading space plus name="value" with the value trimmed.
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {

            if (string.IsNullOrEmpty(txt))
                return "";

            var addAttr = txt.Trim();

            return string.IsNullOrEmpty(addAttr) ? "" : " " + attribute + "=\"" + addAttr + "\"";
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
                    return;
                }
                w.WindowState = WindowState.Maximized;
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

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, (MouseButtonEventArgs)null);
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            w = Window.GetWindow(this);
            // Window-level key handling, so Enter inserts and Escape closes wherever focus is.
            w.KeyDown += ComboBoxUC_KeyDown;
        }

        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, (MouseButtonEventArgs)null);
            }
            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }
    }
}
