/*
 * Edits one Excel read definition: a variable name, a sheet, a read mode and the row, column or
 * cell to read, with an optional key. The mode combo's index (0 row, 1 column, 2 cell) drives the
 * labels, the keystroke filter, validation and the XML output. textrow1 holds the single row,
 * column or cell, textrow2 and textrow3 a range, and textkeyrow1 the key. ValidateControl reports
 * problems in ErrorDescription, and GenerateXml emits a self-closing ExcelInfo element as a
 * string. The delete button raises a static event, so one subscriber hears requests from every
 * instance.
 */
using System;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for ExcelInfoUC.xaml
    /// </summary>
    public partial class ExcelInfoUC : UserControl
    {
        public delegate void DeleteRequested(string key);
        /// <summary>
        /// The empty handler keeps the event non-null, so raising it works with no subscribers.
        /// </summary>
        public static event DeleteRequested OnDeleteRequested = (a) => { };
        string regExChar = "^[a-zA-Z]+$";
        string regExNum = "^[0-9]+$";
        /// <summary>
        /// One or two letters followed by digits: "B12" and "AA3" match, "ABC1" and "12" do not.
        /// </summary>
        string regExChNum = "^[a-zA-Z]{1,2}[0-9]+$";

        public ExcelInfoUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Filters typed text by setting Handled when it fails the pattern for this box and mode.
        /// For example, typing "a" into textrow1 in row mode fails regExNum and is dropped. Cell
        /// mode picks no pattern, so any keystroke passes and ValidateControl checks the value
        /// later.
        /// </summary>
        private void ValidateTextBox(object sender, TextCompositionEventArgs e)
        {
            string sRegex = string.Empty;
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                if (comboRowOrCol.SelectedIndex == 0)
                {
                    if (textBox.Name == "textrow1" || textBox.Name == "textkeyrow1")
                        sRegex = regExNum;
                    else if (textBox.Name == "textrow2" || textBox.Name == "textrow3")
                        sRegex = regExChar;
                }
                else if (comboRowOrCol.SelectedIndex == 1)
                {
                    if (textBox.Name == "textrow1" || textBox.Name == "textkeyrow1")
                        sRegex = regExChar;
                    else if (textBox.Name == "textrow2" || textBox.Name == "textrow3")
                        sRegex = regExNum;
                }
            }

            if (!string.IsNullOrEmpty(sRegex))
            {
                Regex regex = new Regex(sRegex);
                e.Handled = !regex.IsMatch(e.Text);
            }
        }


        /// <summary>
        /// Focuses the variable name, selects the first mode, and calls the selection handler
        /// directly with nulls (it ignores its arguments) to lay out the labels.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(varname);

            if (comboRowOrCol != null)
            {
                if (comboRowOrCol.Items.Count > 0)
                    comboRowOrCol.SelectedItem = comboRowOrCol.Items[0];

                comboRowOrCol_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Adds one message line per failed field. The "to" range field is checked only when
        /// filled, and the key only when the box is ticked. A mode index outside 0 to 2 checks only
        /// the variable name.
        /// </summary>
        public bool ValidateControl()
        {
            ErrorDescription.Text = string.Empty;
            var sbError = new StringBuilder();

            if (string.IsNullOrEmpty(varname.Text))
                sbError.AppendLine("Variable name field cannot be left blank");

            try
            {
                if (comboRowOrCol.SelectedIndex == 0)
                {
                    Validate(textrow2, regExChar, "Column from", sbError);
                    if (!string.IsNullOrEmpty(textrow3.Text))
                        Validate(textrow3, regExChar, "Column to", sbError);
                    Validate(textrow1, regExNum, "Row", sbError);
                    if (CheckReadKey.IsChecked == true)
                        Validate(textkeyrow1, regExNum, "Row key", sbError);
                }
                else if (comboRowOrCol.SelectedIndex == 1)
                {
                    Validate(textrow2, regExNum, "Row from", sbError);
                    if (!string.IsNullOrEmpty(textrow3.Text))
                        Validate(textrow3, regExNum, "Row to", sbError);
                    Validate(textrow1, regExChar, "Column", sbError);
                    if (CheckReadKey.IsChecked == true)
                        Validate(textkeyrow1, regExChar, "Column key", sbError);
                }
                else if (comboRowOrCol.SelectedIndex == 2)
                {
                    Validate(textrow1, regExChNum, "Cell", sbError);
                    if (CheckReadKey.IsChecked == true)
                        Validate(textkeyrow1, regExChNum, "Cell key", sbError);
                }

                if (sbError.Length > 0)
                {
                    // TrimEnd removes the line break that AppendLine left after the last message.
                    ErrorDescription.Text = sbError.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorDescription.Text = ex.Message;
            }

            return true;
        }

        /// <summary>
        /// Builds the element by string concatenation, leaving out empty attributes. ReadBy is
        /// "Row" for 0, "Column" for 1, and "Cell" for any other index. For example, row mode with
        /// row "5", from "A" and an empty to gives Column="A:" Row="5". Any exception returns an
        /// empty string.
        /// </summary>
        public string GenerateXml()
        {
            var sbRead = new StringBuilder();

            try
            {
                sbRead.Append("<ExcelInfo ");
                sbRead.Append(AddAttribute("VarName", varname.Text));
                sbRead.Append(AddAttribute("SheetName", sheetname.Text));

                sbRead.Append(AddAttribute("ReadBy", comboRowOrCol.SelectedIndex == 0 ? "Row" : (comboRowOrCol.SelectedIndex == 1 ? "Column" : "Cell")));
                if (comboRowOrCol.SelectedIndex == 0)
                {
                    sbRead.Append(AddAttribute("Column", textrow2.Text + ":" + textrow3.Text));
                    sbRead.Append(AddAttribute("Row", textrow1.Text));
                    if (CheckReadKey.IsChecked == true)
                        sbRead.Append(AddAttribute("RowKey", textkeyrow1.Text));
                }
                else if (comboRowOrCol.SelectedIndex == 1)
                {
                    sbRead.Append(AddAttribute("Column", textrow1.Text));
                    sbRead.Append(AddAttribute("Row", textrow2.Text + ":" + textrow3.Text));
                    if (CheckReadKey.IsChecked == true)
                        sbRead.Append(AddAttribute("ColumnKey", textkeyrow1.Text));
                }
                else if (comboRowOrCol.SelectedIndex == 2)
                {
                    sbRead.Append(AddAttribute("Cell", textrow1.Text));
                    if (CheckReadKey.IsChecked == true)
                        sbRead.Append(AddAttribute("CellKey", textkeyrow1.Text));
                }
                // IsChecked.ToString() gives "True", "False" or "" for null; only the checked
                // state writes SkipEmptyCells="True".
                sbRead.Append(AddTrueFalseAttribute("SkipEmptyCells", skipemptycell.IsChecked.ToString(), false));

                sbRead.Append(" />");
            }
            catch
            {
                return string.Empty;
            }

            return sbRead.ToString();
        }

        /// <summary>
        /// The pattern must match the whole text, so an empty box always fails.
        /// </summary>
        private void Validate(TextBox textBox, string pattern, string fieldName, StringBuilder sbError)
        {
            bool isValid = Regex.IsMatch(textBox.Text, pattern);
            if (!isValid)
                sbError.AppendLine("Invalid value inserted in '" + fieldName + "' field.");
        }

        /// <summary>
        /// Returns a fragment with a leading space and the trimmed, XML-escaped value, or "" when
        /// the value is empty or only whitespace.
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return "";

            string varVal = txt.Trim();

            if (!string.IsNullOrEmpty(varVal))
                return " " + attribute + "=\"" + System.Security.SecurityElement.Escape(varVal) + "\"";
            else
                return "";
        }

        /// <summary>
        /// Leaves out the default value: "false" normally, or "true" when revers is set, comparing
        /// case-insensitively. The value is written unescaped.
        /// </summary>
        private string AddTrueFalseAttribute(string attribute, string txt, bool revers = false)
        {
            if (string.IsNullOrEmpty(txt))
                return "";

            string varVal = txt.Trim();

            string res;
            if (revers)
                res = (string.IsNullOrEmpty(varVal) || varVal.ToLower() == "true") ? "" : " " + attribute + "=\"" + varVal + "\"";
            else
                res = (string.IsNullOrEmpty(varVal) || varVal.ToLower() == "false") ? "" : " " + attribute + "=\"" + varVal + "\"";

            return res;
        }

        /// <summary>
        /// Returns while nothing is selected or the labels do not exist yet. Otherwise it relabels
        /// the fields for the mode and hides the range, blank and skip-empty fields in cell mode.
        /// It then clears every input and the key box so values typed for one mode do not carry
        /// into another.
        /// </summary>
        private void comboRowOrCol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboRowOrCol.SelectedItem == null)
                return;

            if (labelrow1 == null)
                return;

            Visibility vis = Visibility.Visible;
            if (comboRowOrCol.SelectedIndex == 0)
            {
                labelrow1.Text = "Read Row";
                labelrow2.Text = "Read Column from";
                labelrow3.Text = "Read Column to";
                lblhelp1.Text = "(Only numeric)";
                lblhelp2.Text = "(Only characters)";
                lblhelp3.Text = "(Only characters)";
                CheckReadKey.IsChecked = false;
                CheckReadKey.Content = "Read Key from row:";
                lblkeyhelp1.Text = lblhelp1.Text;
                vis = Visibility.Visible;
            }
            else if (comboRowOrCol.SelectedIndex == 1)
            {
                labelrow1.Text = "Read Column";
                labelrow2.Text = "Read Row from";
                labelrow3.Text = "Read Row to";
                lblhelp1.Text = "(Only characters)";
                lblhelp2.Text = "(Only numeric)";
                lblhelp3.Text = "(Only numeric)";
                CheckReadKey.IsChecked = false;
                CheckReadKey.Content = "Read Key from column:";
                lblkeyhelp1.Text = lblhelp1.Text;
                vis = Visibility.Visible;
            }
            else if (comboRowOrCol.SelectedIndex == 2)
            {
                labelrow1.Text = "Read Cell";
                lblhelp1.Text = "(e.g. A1)";
                CheckReadKey.Content = "Read Key from cell";
                lblkeyhelp1.Text = lblhelp1.Text;
                vis = Visibility.Collapsed;
            }

            lblhelp1.Visibility = Visibility.Visible;
            textrow2.Visibility = vis;
            textrow3.Visibility = vis;
            textrow1.Text = string.Empty;
            textrow2.Text = string.Empty;
            textrow3.Text = string.Empty;
            labelrow2.Visibility = vis;
            labelrow3.Visibility = vis;
            lblhelp2.Visibility = vis;
            lblhelp3.Visibility = vis;
            lblLeaveBlank.Visibility = vis;
            skipemptycell.Visibility = vis;

            CheckReadKey.IsChecked = false;
            textkeyrow1.Text = "";
        }

        /// <summary>
        /// Clears the key text only when the box reads as unchecked; when it is checked, nothing
        /// changes.
        /// </summary>
        private void CheckReadKey_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckReadKey.IsChecked == false)
                textkeyrow1.Text = string.Empty;
        }

        private void Delete_Clicked(object sender, RoutedEventArgs e)
        {
            // The DataContext's string form is the key sent to every subscriber of the static
            // event.
            OnDeleteRequested(this.DataContext.ToString());
        }

    }
}
