/*
 * Builds a date-picker dialog whose output is a `<DatePicker>` XML element for a SmartButtons
 * speed list. The control runs in two modes, chosen by whether DesignerModel is null. In
 * standalone mode it drives its own host window and sends the generated XML to
 * SpeedListEditor.UpdateTextAction. In designer mode LoadData fills the controls from
 * DesignerXmlConfig and GenerateXml serialises them back. An input-date option (today, fixed,
 * variable, null) decides which extra fields are visible, which attributes are written and whether
 * ValidateInputDateOptions enables the submit button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartButtons.Classes;
using Fenvato.Smartpoint.Helpers.UI;
using RadComboBox = Telerik.Windows.Controls.RadComboBox;

namespace SmartButtons.Controls.MagicButtonsDialogs {
    /// <summary>
    /// Interaction logic for DatePickerUC.xaml
    /// </summary>
    public partial class DatePickerUC : Models.DesignerPropertiesControlBase
    {
        /// <summary>
        /// Host window, assigned in uc_Loaded only in standalone mode; the drag, maximise and close
        /// handlers all act on it.
        /// </summary>
        private Window _w;
        public string VarName
        {
            get { return _variableName; }
            set
            {
                // A name already in use according to Helper.VariableNameExists is rejected: the
                // old value stays and no change notification is raised.
                if (SmartButtons.Classes.Helper.VariableNameExists(_variableName, value, DesignerModel)) return;
                _variableName = value;
                OnPropertyChanged("VarName");
            }
        }
        private bool _checkCustomDateFormat;
        private bool _checkCustomInputDateFormat;
        private bool _isFixedDateChB;
        private bool _isNullAsDefault;
        private string _selectedInputLanguage;
        private string _selectedOutputLanguage;
        private string _selectedInputFormat;
        private string _selectedOutputFormat;
        private string _variableName;
        /// <summary>
        /// These four display strings are the input-date combo items and also the keys compared in
        /// ShowOrHideInputOptions, ValidateInputDateOptions, GenerateXml and LoadData, so their
        /// text must match in every place.
        /// </summary>
        private const string TodaysDate = "Today's date";
        private const string FixedDate = "Fixed date";
        private const string Variable = "Variable";
        private const string NullDefault = "Null as default";

        public bool IsFixedDateChB
        {
            get { return _isFixedDateChB; }
            set
            {
                _isFixedDateChB = value;
                OnPropertyChanged("IsFixedDateChB");
            }
        }

        public bool CheckCustomDateFormat
        {
            get { return _checkCustomDateFormat; }
            set
            {
                _checkCustomDateFormat = value;
                OnPropertyChanged("CheckCustomDateFormat");
            }
        }

        public bool CheckCustomInputDateFormat
        {
            get { return _checkCustomInputDateFormat; }
            set
            {
                _checkCustomInputDateFormat = value;
                // Revalidates before notifying, so the submit button and error label follow the
                // checkbox at once.
                ValidateInputDateOptions();
                OnPropertyChanged("CheckCustomInputDateFormat");
            }
        }

        public bool IsNullAsDefault
        {
            get { return _isNullAsDefault; }
            set
            {
                _isNullAsDefault = value;
                OnPropertyChanged("IsNullAsDefault");
            }
        }

        /// <summary>
        /// Rebuilt on every access by enumerating all cultures; the entries look like "(en) -
        /// English".
        /// </summary>
        public List<string> AllLanguages
        {
            get
            {
                return GetLanguages();
            }
        }

        public string SelectedInputLanguage
        {
            get { return _selectedInputLanguage; }
            set
            {
                _selectedInputLanguage = value;
                // The language combo takes part in validation, so every change re-runs it.
                ValidateInputDateOptions();
                OnPropertyChanged("SelectedInputLanguage");
            }
        }

        public string SelectedOutputLanguage
        {
            get { return _selectedOutputLanguage; }
            set
            {
                _selectedOutputLanguage = value;
                OnPropertyChanged("SelectedOutputLanguage");
            }
        }

        public string SelectedInputFormat
        {
            get { return _selectedInputFormat; }
            set
            {
                _selectedInputFormat = value;
                OnPropertyChanged("SelectedInputFormat");
            }
        }

        public string SelectedOutputFormat
        {
            get { return _selectedOutputFormat; }
            set
            {
                _selectedOutputFormat = value;
                OnPropertyChanged("SelectedOutputFormat");
            }
        }

        public string[] StandardDateFormats
        {
            get
            {
                // A new array on each call; LoadData uses Contains on it to decide whether a
                // stored format is standard or must go to a custom text box.
                return new string[] { "ddMMM", "ddMMMyy", "ddMMMyyyy", "dd.MM.yyyy", "dd/MM/yyyy", "ddMMyy", "ddMMyyyy", "dd", "MM", "MMM", "yy", "yyyy" };
            }
        }

        public string[] InputDateOptions
        {
            get
            {
                // A new array on each call; LoadData selects items from it by string equality.
                return new string[] { TodaysDate, FixedDate, Variable, NullDefault };
            }
        }

        public DatePickerUC():base()
        {
            // Only the parameterless constructor sets DataContext to this, before
            // InitializeComponent, so the XAML bindings resolve against this control.
            DataContext = this;
            InitializeComponent();
        }
        public DatePickerUC(Models.GuiDesignerModel guiDesignerModel):base(guiDesignerModel)
        {
            InitializeComponent();
        }

        void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // A ticked custom-format checkbox with an empty text box stops the insert, and focus
            // goes back to the box.
            if (string.IsNullOrEmpty(textBoxCustomFormat.Text) && CheckCustomDateFormat )
            {
                // Standalone mode uses the UIHelper message box; designer mode falls back to the
                // plain WPF MessageBox with a caption.
                if (DesignerModel == null)
                {
                    UIHelper.Instance.ShowMessageBox("Custom format field value required.", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("Custom format field value required.", "SB custom gui designer message",
                       MessageBoxButton.OK, MessageBoxImage.Information);
                }
                textBoxCustomFormat.Focus();
                return;
            }
            string strCode = GenerateXml();
            if (strCode == string.Empty) return;
            // Hands the XML to the speed-list editor, then closes the dialog through the
            // MouseButtonEventArgs overload, which overload resolution picks for two null
            // arguments.
            SpeedListEditor.UpdateTextAction(strCode);
            CloseButton_Click(null, null);
        }

        /// <summary>
        /// Returns a leading-space attribute with trimmed, XML-escaped text, or an empty string
        /// when the value is null or blank, so empty settings are dropped from the element; e.g.
        /// ("VarName", " d1 ") gives ` VarName="d1"`.
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            var strtxt = txt?.Trim();
            if (!string.IsNullOrEmpty(strtxt))
                return " " + attribute + "=" + @"""" + System.Security.SecurityElement.Escape(strtxt) + @"""";
            return "";
        }
        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            _w.DragMove();
        }

        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            // Only a double click toggles between maximised and normal; single clicks are ignored.
            if (e.ClickCount == 2)
            {
                if(_w.WindowState == WindowState.Maximized)
                    _w.WindowState = WindowState.Normal;
                else
                    _w.WindowState = WindowState.Maximized;
            }
        }

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            _w.Close();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (_w.WindowState == WindowState.Maximized)
               _w.WindowState = WindowState.Normal;
            else 
                _w.WindowState = WindowState.Maximized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Overload resolution sends (null, null) to the more specific MouseButtonEventArgs
            // overload, which closes the host window.
            CloseButton_Click(null, null);
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            BehaviorControl.DesignerModel = DesignerModel;
            // Handlers are wired here rather than in the constructors, and the initial collapse
            // and validation run before any mode-specific setup.
            inputDateOptionsCB.SelectionChanged += InputDateCbSelectionHandle;
            TxtCustomInputDateFormat.TextChanged += (senderTxt, eTxt) =>
            {
                ValidateInputDateOptions();
            };
            CollapseInputDateOptions();
            ValidateInputDateOptions();
            // FindResource throws when the style is not found; the exception is swallowed and the
            // button keeps its default style.
            try
            {
                Style myStyle = (Style)FindResource("PrimaryButtonStyle");
                SubmitButton.Style = myStyle;
            }
            catch (Exception)
            {
            }

            if (DesignerModel == null)
            {
                _w = Window.GetWindow(this);
                // Standalone defaults: today in the fixed-date picker, English for both languages
                // and dd/MM/yyyy as the input format.
                fixedDate.SelectedDate = DateTime.Now;
                // Escape and Return are caught at window level, so they work wherever focus is in
                // the dialog.
                _w.KeyDown += ComboBoxUC_KeyDown;
                tabIndexControl.Visibility = Visibility.Collapsed;
                TabIndexCommentSp.Visibility = Visibility.Collapsed;
                SelectedOutputLanguage = AllLanguages.FirstOrDefault((l) => l.Contains("(en)"));
                SelectedInputLanguage = AllLanguages.FirstOrDefault((l) => l.Contains("(en)"));
                SelectedInputFormat = StandardDateFormats.FirstOrDefault((f) => f.Equals("dd/MM/yyyy"));
            }
            else
            {
                // Applies visibility for whatever option LoadData may already have selected.
                this.ShowOrHideInputOptions();
                tabIndexControl.Visibility = Visibility.Visible;
                QuestionToUserTextBox.Visibility = Visibility.Collapsed;
                QuestionToUserLabel.Visibility = Visibility.Collapsed;
                FooterPanel.Visibility = Visibility.Collapsed;
                // Without stored XML, the defaults fill only values that are still null, so
                // selections already made are kept.
                if(DesignerXmlConfig == null)
                {
                    SelectedOutputLanguage = SelectedOutputLanguage ?? AllLanguages.FirstOrDefault((l) => l.Contains("(en)"));
                    SelectedInputLanguage = SelectedInputLanguage ?? AllLanguages.FirstOrDefault((l) => l.Contains("(en)"));
                    SelectedInputFormat = SelectedInputFormat ?? StandardDateFormats.FirstOrDefault((f) => f.Equals("dd/MM/yyyy"));
                }
                // Designer mode -> no windows state.
            }
        }

        void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog; Return runs the same validation and insert path as the
            // submit button.
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }
            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }

        private void CollapseInputDateOptions()
        {
            // Hides every option-specific field, including both error labels, which
            // ValidateInputDateOptions may show again.
            FixedDateLabel.Visibility = Visibility.Collapsed;
            fixedDate.Visibility = Visibility.Collapsed;
            InputVariableLabel.Visibility = Visibility.Collapsed;
            InputVariableTxtBox.Visibility = Visibility.Collapsed;
            CmbInputDateFormatLabel.Visibility = Visibility.Collapsed;
            CmbInputDateFormat.Visibility = Visibility.Collapsed;
            checkCustomInputDateFormat.Visibility = Visibility.Collapsed;
            TxtCustomInputDateFormat.Visibility = Visibility.Collapsed;
            LabelInputDateLanguage.Visibility = Visibility.Collapsed;
            CmbInputDateLanguage.Visibility = Visibility.Collapsed;
            LblErrCustomInputDateFormat.Visibility = Visibility.Collapsed;
            LblErrInputDateLanguage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows only the input format and input language fields used by the Variable option; the
        /// error labels are left to validation.
        /// </summary>
        private void ShowInputDateOptions()
        {
            CmbInputDateFormatLabel.Visibility = Visibility.Visible;
            CmbInputDateFormat.Visibility = Visibility.Visible;
            checkCustomInputDateFormat.Visibility = Visibility.Visible;
            TxtCustomInputDateFormat.Visibility = Visibility.Visible;
            LabelInputDateLanguage.Visibility = Visibility.Visible;
            CmbInputDateLanguage.Visibility = Visibility.Visible;
        }

        private void HideInputDateOptions()
        {
            CmbInputDateFormatLabel.Visibility = Visibility.Collapsed;
            CmbInputDateFormat.Visibility = Visibility.Collapsed;
            checkCustomInputDateFormat.Visibility = Visibility.Collapsed;
            TxtCustomInputDateFormat.Visibility = Visibility.Collapsed;
            LabelInputDateLanguage.Visibility = Visibility.Collapsed;
            CmbInputDateLanguage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fixed date shows just the date picker; Variable shows its text box plus the format and
        /// language fields; Today's date and Null as default hide all of them.
        /// </summary>
        private void ShowOrHideInputOptions()
        {
            switch ((string)inputDateOptionsCB.SelectedValue)
            {
                case TodaysDate:
                    CollapseInputDateOptions();
                    break;
                case FixedDate:
                    FixedDateLabel.Visibility = Visibility.Visible;
                    fixedDate.Visibility = Visibility.Visible;
                    InputVariableLabel.Visibility = Visibility.Collapsed;
                    InputVariableTxtBox.Visibility = Visibility.Collapsed;
                    HideInputDateOptions();
                    break;
                case Variable:
                    InputVariableLabel.Visibility = Visibility.Visible;
                    InputVariableTxtBox.Visibility = Visibility.Visible;
                    FixedDateLabel.Visibility = Visibility.Collapsed;
                    fixedDate.Visibility = Visibility.Collapsed;
                    ShowInputDateOptions();
                    break;
                case NullDefault:
                    CollapseInputDateOptions();
                    break;
            }
            // Revalidates after each switch because which checks apply depends on the option.
            ValidateInputDateOptions();
        }

        private void InputDateCbSelectionHandle(object sender, SelectionChangedEventArgs e)
        {
            ShowOrHideInputOptions();
        }

        private static List<string> GetLanguages()
        {
            // Keeps neutral cultures whose parent is the invariant culture ("iv"), with a
            // two-letter ISO code and a Windows three-letter name other than "ZZZ", sorted by
            // English name; e.g. German becomes "(de) - German".
            return new List<string>(
                new Collection<CultureInfo>(CultureInfo.GetCultures(CultureTypes.AllCultures))
                .Where(c => !string.IsNullOrWhiteSpace(c.Name) && c.IsNeutralCulture && c.Parent.TwoLetterISOLanguageName == "iv" && c.TwoLetterISOLanguageName.Length == 2 && c.ThreeLetterWindowsLanguageName != "ZZZ")
                .Distinct()
                .OrderBy(c => c.EnglishName)
                .Select(c => $"({c.TwoLetterISOLanguageName}) - {c.EnglishName}")
            );
        }

        /// <summary>
        /// Expects the "(xx) - Name" form built by GetLanguages and returns the two characters
        /// after the opening parenthesis; e.g. "(fr) - French" gives "fr". Blank input gives an
        /// empty string.
        /// </summary>
        private string GetLanguageCode(string languageString)
        {
            if (string.IsNullOrWhiteSpace(languageString))
            {
                return string.Empty;
            }
            return languageString.Substring(1, 2);
        }

        private void ValidateInputDateOptions()
        {
            // Assumes the input-option combo already has a selected value, since the option string
            // is compared directly.
            string inputDateCustomFormat = TxtCustomInputDateFormat.Text;
            bool isValid = true;
            string selectedInputOption = (string)inputDateOptionsCB.SelectedValue;
            // Only Today's date and Variable are checked: a ticked custom input format needs text,
            // and an input language must be selected. All other options leave the button enabled.
            if (selectedInputOption.Equals(TodaysDate) || selectedInputOption.Equals(Variable))
            {
                if (_checkCustomInputDateFormat && string.IsNullOrWhiteSpace(inputDateCustomFormat))
                {
                    LblErrCustomInputDateFormat.Visibility = Visibility.Visible;
                    isValid = false;
                }
                else
                {
                    LblErrCustomInputDateFormat.Visibility = Visibility.Collapsed;
                }
                if (SelectedInputLanguage == null)
                {
                    LblErrInputDateLanguage.Visibility = Visibility.Visible;
                    isValid = false;
                }
                else
                {
                    LblErrInputDateLanguage.Visibility = Visibility.Collapsed;
                }
            }
            SubmitButton.IsEnabled = isValid;
        }

        public override string GenerateXml()
        {
            // The custom output format wins only when its checkbox is ticked and its text is
            // non-empty; otherwise the standard combo value is used.
            string dateFormat = (checkCustomDateFormat.IsChecked == true && !string.IsNullOrEmpty(textBoxCustomFormat.Text)) ? textBoxCustomFormat.Text : dateFormatCB.SelectedValue as string;
            // Zero or empty offsets give an empty string, so AddAttribute omits AddDays; other
            // values use invariant culture to keep the number culture-neutral.
            string dateToAdd = (this.dateToAdd.Value.HasValue && this.dateToAdd.Value != 0) ? this.dateToAdd.Value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            string inputDateLanguage = CmbInputDateLanguage.SelectedItem?.ToString() ?? string.Empty;
            string inputDateLanguageCode = GetLanguageCode(inputDateLanguage);
            string outputDateLanguage = CmbLanguage.Text ?? string.Empty;
            // A combo entry such as "(de) - German" is reduced to "de"; text without that pattern,
            // such as a typed "en-US", is written as it stands.
            string outputDateLanguageCode = Regex.IsMatch(outputDateLanguage, @"\(\S\S\)") ? GetLanguageCode(outputDateLanguage) : outputDateLanguage;
            // Picks the custom input text when its checkbox is ticked, otherwise the standard
            // selection, with an empty string if none is set.
            string inputDateFormat = _checkCustomInputDateFormat ? TxtCustomInputDateFormat.Text : SelectedInputFormat ?? string.Empty;
            string selectedInputOption = (string)inputDateOptionsCB.SelectedValue;
            // Option-specific attributes are written only for their option: NullAsDefault="True"
            // for Null as default, FixedDate for Fixed date, and the input language and format
            // plus the variable text as element content for Variable. TabIndex appears only when
            // ShowTabIndexFields is set.
            return
              "<DatePicker" +
              AddAttribute("VarName", VarName) +
              AddAttribute("Question", QuestionToUserTextBox.Text) +
              AddAttribute("Language", outputDateLanguageCode) +
              AddAttribute("DateFormat", dateFormat) +
              AddAttribute("ToolTip", tooltip.Text) +
              AddAttribute("AddDays", dateToAdd) +
              AddAttribute("NullAsDefault", selectedInputOption.Equals(NullDefault) ? "True" : string.Empty) +
              (ShowTabIndexFields ? AddAttribute("TabIndex", ControlTabIndex.ToString()) : string.Empty) +
              AddAttribute("FixedDate", selectedInputOption.Equals(FixedDate) ? fixedDate.SelectedDate?.ToString("dd/MM/yyyy", CultureInfo.GetCultureInfo("en-US")) ?? string.Empty : string.Empty) +
              (selectedInputOption.Equals(Variable) ? AddAttribute("InputDateLanguage", inputDateLanguageCode) : string.Empty) +
              (selectedInputOption.Equals(Variable) ? AddAttribute("InputDateFormat", inputDateFormat) : string.Empty) +
              ">" +
              (selectedInputOption.Equals(Variable) ? InputVariableTxtBox.Text : string.Empty) +
            "</DatePicker>";
        }

        public override void UpdateDesignerControl()
        {
            var parameters = new Dictionary<string, object>();
            // The selected date is passed only when the fixed-date flag is set and a date is
            // picked; otherwise the dictionary stays empty.
            if (IsFixedDateChB)
            {
                if (fixedDate.SelectedDate != null)
                {
                    parameters["SelectedDate"] = fixedDate.SelectedDate;
                }
            }
            UpdateDesigner(parameters); //!!! THis method must be the last one in updatedesignercontrol function
        }

        public override  void LoadData()
        {
            // <DatePicker VarName="PDate1" Question="Departure date?" DateFormat="dd/MM/yyyy" ToolTip="Hit return when ready!" FixedDate="" AddDays="" Language="en" NullAsDefault="False">#HOST#</DatePicker>
            if (DesignerXmlConfig == null) return;
            // Parses the stored XML; anything that does not yield a DatePickerCollection leaves
            // the controls as they are.
            var controlCollection = ReadXmlUIElements.ReadDatePickerXml(DesignerXmlConfig, -1, null, true);
            var datePickerData = controlCollection.UIControl as Models.DatePickerCollection;
            if (datePickerData == null) return;
            VarName = controlCollection.Name;
            if (datePickerData.DatePickerControl.ToolTip != null)
                tooltip.Text = datePickerData.DatePickerControl.ToolTip.ToString();
            dateToAdd.Value = datePickerData.AddDays;
            IsNullAsDefault = datePickerData.IsNullDefault;

            string dateFormat = datePickerData.ToStringFormat;
            // A format outside StandardDateFormats ticks the custom checkbox and goes to the
            // custom text box; e.g. "yyyy-MM-dd" is custom, while "ddMMMyy" is selected in the
            // standard list.
            var isStandardDateFormat = StandardDateFormats.Contains(dateFormat);
            CheckCustomDateFormat = !isStandardDateFormat;
            if (isStandardDateFormat)
            {
                SelectedOutputFormat = StandardDateFormats.ToList().FirstOrDefault(a => a == dateFormat);
            }
            else
            {
                textBoxCustomFormat.Text = dateFormat;
            }
            // First looks up the "(xx)" entry for the stored code; if none matches and the code
            // looks like "xx-xx" (e.g. "en-US"), the raw string is kept. Otherwise the output
            // language ends up null.
            string formattedDateLanguageStr = GetLanguages().FirstOrDefault((l) => l.Contains("(" + datePickerData.Language + ")"));
            if (formattedDateLanguageStr == null && Regex.IsMatch(datePickerData.Language, @"\S\S\-\S\S"))
            {
                formattedDateLanguageStr = datePickerData.Language;
            }
            SelectedOutputLanguage = formattedDateLanguageStr;
            // Chooses the input option by priority: element text means Variable, then Null as
            // default, then a stored fixed date. With none of these the combo keeps its current
            // selection.
            if (!string.IsNullOrEmpty(controlCollection.Value))
            {
                inputDateOptionsCB.SelectedItem = InputDateOptions.FirstOrDefault(o => o.Equals(Variable));
                InputVariableTxtBox.Text = controlCollection.Value;
            }
            else if (datePickerData.IsNullDefault)
            {
                inputDateOptionsCB.SelectedItem = InputDateOptions.FirstOrDefault(o => o.Equals(NullDefault));
            }
            else if (datePickerData.FixedDate.HasValue)
            {
                inputDateOptionsCB.SelectedItem = InputDateOptions.FirstOrDefault(o => o.Equals(FixedDate));
                fixedDate.SelectedDate = datePickerData.FixedDate;
            }

            string inputDateFormat = datePickerData.InputDateTimeFormat;
            isStandardDateFormat = StandardDateFormats.Contains(inputDateFormat);
            // An empty stored format is not in the standard list, so this first ticks the custom
            // box; the else branch below then resets it to false and selects dd/MM/yyyy.
            CheckCustomInputDateFormat = !isStandardDateFormat;
            if (!string.IsNullOrEmpty(inputDateFormat))
            {
                if (isStandardDateFormat)
                {
                    SelectedInputFormat = StandardDateFormats.ToList().FirstOrDefault(a => a == inputDateFormat);
                }
                else
                {
                    TxtCustomInputDateFormat.Text = inputDateFormat;
                }
            }
            else
            {
                SelectedInputFormat = StandardDateFormats.FirstOrDefault((f) => f.Equals("dd/MM/yyyy"));
                CheckCustomInputDateFormat = false;
            }

            // A stored input language is looked up by its "(xx)" code and becomes null if no entry
            // matches, which makes validation show the language error; without a stored language
            // English is used.
            SelectedInputLanguage = !string.IsNullOrEmpty(datePickerData.InputDateLanguage) ? GetLanguages().FirstOrDefault((l) => l.Contains("(" + datePickerData.InputDateLanguage + ")")) : AllLanguages.FirstOrDefault((l) => l.Contains("(en)"));
            SetTabIndexProperty();
        }

        /// <summary>
        /// Exposes VarName to the base class under its VariableName contract.
        /// </summary>
        public override string VariableName => VarName;

        private void OnLanguageComboLostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is RadComboBox cmbLanguage)) return;
            try
            {
                // Accepts either a list entry, reduced to its two-letter code, or a typed culture
                // name such as "en-US".
                var cultureCode = cmbLanguage.Text;
                if (Regex.IsMatch(cultureCode, @"\(\S\S\)")) {
                    cultureCode = GetLanguageCode(cultureCode);
                }
                // GetCultureInfo throws for names it does not know, and a display name starting
                // with "Unknown " is also treated as invalid; both land in the catch block.
                var culture = CultureInfo.GetCultureInfo(cultureCode);

                if (culture.DisplayName.StartsWith("Unknown ", StringComparison.OrdinalIgnoreCase))
                    throw new Exception("Unknown CultureInfo");
            }
            catch
            {
                // Any invalid entry is replaced by the current UI culture in the same "(xx) -
                // Name" form as the list entries, so GenerateXml can reduce it to a code.
                var defaultCulture = CultureInfo.CurrentUICulture;
                cmbLanguage.Text = $"({defaultCulture.TwoLetterISOLanguageName}) - {defaultCulture.EnglishName}";
            }
        }
    }
}
