/*
 * Builds a ConditionalAction element with True and False branches and inserts it into the
 * speed-list editor. On construction it scans the editor's current text for VarName attribute
 * values and offers the distinct ones as suggestions in both argument boxes. The condition is
 * either the left argument, the chosen comparison and the right argument, or a free-form
 * expression when the complex option is ticked. The result is formatted by Helper.MakeXmlPretty
 * before insertion. The hosting window is set in the Loaded handler, which the window handlers
 * rely on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartButtons.Classes;
using Fenvato.Smartpoint.Helpers.UI;
using System.Windows.Markup;
using System.Text.RegularExpressions;
using System.Linq;
using System.Security;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public partial class IfThenElseUC : UserControl
    {
        Window w;

        public IfThenElseUC()
        {
            InitializeComponent();

            try
            {
                // A missing GetAllText delegate gives empty text, and so no suggestions rather
                // than an error.
                var editorText = SpeedListEditor.GetAllText?.Invoke() ?? string.Empty;
                Match match;
                // Lookbehind and lookahead capture only the text between VarName=" and the next
                // quote, so VarName="total" yields "total". IgnoreCase also matches varname=".
                var allMatches = Regex.Matches(
                    editorText,
                    @"(?<=VarName="")(.*?)(?="")",
                    RegexOptions.IgnoreCase);
                var varNameAttributes = new System.Collections.Generic.List<string>();
                for (int i = 0; i < allMatches.Count; i++)
                {
                    match = allMatches[i];
                    if (!string.IsNullOrEmpty(match.Value))
                    {
                        varNameAttributes.Add(match.Value);
                    }
                }

                var attribs = new System.Collections.Generic.List<string>();

                if (varNameAttributes.Count > 0)
                {
                    attribs.AddRange(varNameAttributes);
                }

                // Duplicates are removed while first-seen order is kept; the same list instance
                // backs both boxes.
                attribs = new System.Collections.Generic.List<string>(attribs.Distinct());
                leftArg.ItemsSource = attribs;
                rightArg.ItemsSource = attribs;
            }
            catch (Exception ex)
            {
                // A failure while collecting suggestions is reported in a message box, and the
                // dialog still opens.
                UIHelper.Instance.ShowMessageBox("Auto complete box error:\n" + ex);
            }
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            var condition = ((ComboBoxItem)conditionCB.SelectedItem).Content?.ToString();
            // Escapes the comparison by hand because the attribute is built by concatenation; e.g.
            // "a >= b" becomes Condition="a&gt;=b".
            condition = condition?.Replace(">", "&gt;").Replace("<", "&lt;");
            // A picked suggestion is used as it stands, while typed text is XML-escaped, so "a&b"
            // becomes "a&amp;b" inside the attribute.
            var arg1 = string.IsNullOrEmpty(leftArg.SelectedItem as string) ? SecurityElement.Escape(leftArg.SearchText) : leftArg.SelectedItem as string;
            var arg2 = string.IsNullOrEmpty(rightArg.SelectedItem as string) ? SecurityElement.Escape(rightArg.SearchText) : rightArg.SelectedItem as string;

            // With "x", ">=" and "5" this gives Condition="x&gt;=5", with no spaces added around
            // the comparison.
            var conditionAttribute = AddAttribute("Condition", arg1.Trim() + condition + arg2.Trim());
            if (ComplexIfExpressionCheckBox.IsChecked == true)
            {
                // In complex mode the expression replaces the simple condition, and
                // setEmptyAttribute keeps Condition="" even when the box is blank.
                conditionAttribute = AddAttribute("Condition", SecurityElement.Escape(ComplexIfExpressionTextBox.Text), true);
            }

            // A placeholder comment fills a branch only when its text is empty; whitespace-only
            // text is trimmed to an empty branch instead.
            var finalXmlText = SmartButtons.Classes.Helper.MakeXmlPretty("<ConditionalAction" + conditionAttribute +
                       ">" + "<True>" + (string.IsNullOrEmpty(trueText.Text) ? "<!-- Enter here xml code to perform for agreed condition... -->" : trueText.Text.Trim()) + "</True>" +
                       "<False>" + (string.IsNullOrEmpty(falseText.Text) ? "<!-- Enter here xml code to perform for disagree condition... -->" : falseText.Text.Trim()) + "</False>" +
                       "</ConditionalAction>", false);

            SpeedListEditor.UpdateTextAction(finalXmlText);

            CloseButton_Click(null, null);
        }

        private string AddAttribute(string attribute, string txt, bool setEmptyAttribute = false)
        {
            string trimmed = txt.Trim();
            var result = string.Empty;

            // Whitespace-only text counts as empty, so the attribute is left out unless
            // setEmptyAttribute asks for an empty value.
            if (!string.IsNullOrWhiteSpace(trimmed))
            {
                result = " " + attribute + "=\"" + trimmed + "\"";
            }
            else if (setEmptyAttribute)
            {
                result = " " + attribute + "=\"" + "\"";
            }

            return result;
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

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(leftArg);

            w = Window.GetWindow(this);
            w.KeyDown += ComboBoxUC_KeyDown;

            // NaN is WPF's Auto size, so both branch boxes size to their content instead of a
            // fixed height.
            trueText.Height = double.NaN;
            falseText.Height = double.NaN;

            w.MaxHeight = 600;
        }

        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window; Return runs the full insert exactly as the insert button
            // does.
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }

            if (e.Key == Key.Return)
            {
                this.InsertCode_ButtonClisk(null, null);
            }
        }
    }
}
