/*
 * Dialog body that collects settings for a date/time variable, previews the result live, and
 * inserts a DateTime tag through SpeedListEditor.UpdateTextAction. uc_Loaded fills the language,
 * time zone and format combos, sets defaults and only then attaches the change handlers. Each
 * later edit runs ValidateFields and then PreviewDateTime. The two share the isFormatWrong flag,
 * so the submit button also depends on the last preview. Submitting, by button or Enter, builds
 * the tag from the current field values and closes the host window captured in uc_Loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for GetDateTimeUC.xaml
    /// </summary>
    public partial class GetDateTimeUC : UserControl
    {
        /// <summary>
        /// Host window found in uc_Loaded; it is null until the control has loaded, so
        /// CloseButton_Click and the Escape/Enter keys depend on Loaded having run.
        /// </summary>
        private Window _window;
        /// <summary>
        /// Set by PreviewDateTime only when a custom format throws, and read by ValidateFields to
        /// disable submit.
        /// </summary>
        private bool isFormatWrong;
        /// <summary>
        /// One list backs both the output format combo and the input date format combo; uc_Loaded
        /// preselects "ddMMM HH:mm" for output and "ddMMM" for input.
        /// </summary>
        private readonly List<string> _standardDateFormats = new List<string>
            {"ddMMM HH:mm","ddMMMyy HH:mm","ddMMMyyyy HH:mm","dd.MM.yyyy HH:mm", "dd/MM/yyyy HH:mm","ddMMyy HH:mm","ddMMyyyy HH:mm" ,"ddMMM", "ddMMMyy", "ddMMMyyyy", "dd.MM.yyyy", "dd/MM/yyyy", "ddMMyy", "ddMMyyyy", "dd", "ddd", "dddd", "MM", "MMM", "MMMM", "yy", "yyyy", "HH:mm", "HH:mm:ss", "hh:mm a", "hh:mm:ss a"};

        public GetDateTimeUC() { InitializeComponent(); }

        #region Custom Functions

        // Preview Time and Date
        private void PreviewDateTime()
        {
            // Takes the combo text first, handling both ComboBoxItem entries and plain strings; a
            // checked custom format box then overrides it.
            string format;
            if (CmbFormat.SelectedItem is ComboBoxItem)
                format = ((ComboBoxItem)CmbFormat.SelectedItem).Content.ToString();
            else
                format = CmbFormat.SelectedItem.ToString();

            if (checkCustomDateFormat.IsChecked == true)
                format = TxtCustomFormat.Text;

            // Language entries look like "(en) - English"; with no selection the empty code falls
            // back to the invariant culture below.
            var language = CmbLanguage.SelectedItem?.ToString() ?? string.Empty;

            var languageCode = GetLanguageCode(language);

            var culture = string.IsNullOrWhiteSpace(languageCode) ? System.Globalization.CultureInfo.InvariantCulture : System.Globalization.CultureInfo.GetCultureInfo(languageCode);

            // Without a selected zone the local zone is used, so the preview shows a valid time
            // even when ValidateFields flags the zone.
            var timeZone = (TimeZoneInfo)CmbTimeZone.SelectedItem ?? TimeZoneInfo.Local;

            double addDays = TxtAddDays.Value ?? 0, addHours = TxtAddHours.Value ?? 0, addMinutes = TxtAddMinutes.Value ?? 0;


            // Preview time
            var zoneNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone);
            // Offsets are applied after zone conversion and may be fractional or negative. For
            // example, addDays 1.5 and addHours -2 move the time forward 36 hours and back 2, 34
            // hours in total.
            DateTime timeNow = zoneNow.AddDays(addDays).AddHours(addHours).AddMinutes(addMinutes);
            string timeString = string.Empty;
            isFormatWrong = false;
            try
            {
                // An invalid custom format string makes ToString throw a FormatException; the
                // catch below turns that into a red hint instead of a crash.
                timeString = timeNow.ToString(format, culture);
            }
            catch (FormatException)
            {
                // The flag is raised only for custom formats. If a combo format ever threw,
                // timeString would stay empty and the label would show an empty green preview.
                if (checkCustomDateFormat.IsChecked == true)
                    isFormatWrong = true;
            }


            if (isFormatWrong)
            {
                LblTimePreview.Foreground = Brushes.Red;
                LblTimePreview.Text = "check format";
            }
            else
            {
                LblTimePreview.Foreground = Brushes.DarkGreen;
                LblTimePreview.Text = timeString;
            }
        }

        /// <summary>
        /// Shows or hides each error label and enables BtnSubmit only when every check passes and
        /// the last preview had no format error. It returns validity without the format flag, so
        /// InsertCode_ButtonClick checks only field validity.
        /// </summary>
        private bool ValidateFields()
        {

            var varName = TxtVarName.Text;
            var format = (string)CmbFormat.SelectedItem;
            var customFormat = TxtCustomFormat.Text;
            var customInputDateFormat = TxtCustomInputDateFormat.Text;
            var language = CmbLanguage.SelectedItem;
            var inputDateLanguage = CmbInputDateLanguage.SelectedItem;
            var timeZone = CmbTimeZone.SelectedItem;
            var isValid = true;


            // Validate VarName
            if (string.IsNullOrWhiteSpace(varName))
            {
                LblErrVarName.Visibility = Visibility.Visible;
                isValid = false;
            }
            else
                LblErrVarName.Visibility = Visibility.Collapsed;


            // Validate CustomDateFormat
            if (checkCustomDateFormat.IsChecked.GetValueOrDefault(false) && string.IsNullOrWhiteSpace(customFormat))
            {
                LblErrCustomFormat.Visibility = Visibility.Visible;
                isValid = false;
            }
            else
                LblErrCustomFormat.Visibility = Visibility.Collapsed;

            // Validate InputDate CustomDateFormat
            if (checkAdvancedInputDate.IsChecked.GetValueOrDefault(true))
            {
                // The custom input format and input language are checked only while the advanced
                // input date box is checked. Otherwise their error labels are forced hidden so
                // stale errors do not linger.
                if (checkCustomInputDateFormat.IsChecked.GetValueOrDefault(false) && string.IsNullOrWhiteSpace(customInputDateFormat))
                {
                    LblErrCustomInputDateFormat.Visibility = Visibility.Visible;
                    isValid = false;
                }
                else
                    LblErrCustomInputDateFormat.Visibility = Visibility.Collapsed;
            }
            else
                LblErrCustomInputDateFormat.Visibility = Visibility.Collapsed;

            // Validate Language
            if (language == null)
            {
                LblErrLanguage.Visibility = Visibility.Visible;
                isValid = false;
            }
            else
                LblErrLanguage.Visibility = Visibility.Collapsed;

            // Validate InputData Language
            if (inputDateLanguage == null)
            {
                if (checkAdvancedInputDate.IsChecked.GetValueOrDefault(true))
                {
                    LblErrInputDateLanguage.Visibility = Visibility.Visible;
                    isValid = false;
                }
                else
                    LblErrInputDateLanguage.Visibility = Visibility.Collapsed;
            }
            else
                LblErrInputDateLanguage.Visibility = Visibility.Collapsed;

            // Validate TimeZone
            if (timeZone == null)
            {
                LblErrTimeZone.Visibility = Visibility.Visible;
                isValid = false;
            }
            else
                LblErrTimeZone.Visibility = Visibility.Collapsed;

            BtnSubmit.IsEnabled = isValid && !isFormatWrong;

            return isValid;
        }

        /// <summary>
        /// Reads every field before validating. If validation fails it returns with the error
        /// labels updated and the dialog left open. Enter also reaches this method, with null
        /// arguments, through Window_KeyDown.
        /// </summary>
        private void InsertCode_ButtonClick(object sender, RoutedEventArgs e)
        {
            var inputDateString = TxtInputDate.Text;
            bool advancedInputDateFormatChecker = checkAdvancedInputDate.IsChecked.GetValueOrDefault(true);
            var inputDateLanguage = CmbInputDateLanguage.SelectedItem?.ToString() ?? string.Empty;
            var inputDateLanguageCode = GetLanguageCode(inputDateLanguage);

            string inputDateFormat;
            // GetValueOrDefault(true) treats an indeterminate check box as checked here, whereas
            // PreviewDateTime tests for an explicit true.
            if (checkCustomInputDateFormat.IsChecked.GetValueOrDefault(true))
                inputDateFormat = TxtCustomInputDateFormat.Text;
            else
                inputDateFormat = CmbInputDateFormat.SelectedItem?.ToString() ?? string.Empty;

            var varName = TxtVarName.Text;

            string format;
            if (checkCustomDateFormat.IsChecked.GetValueOrDefault(true))
                format = TxtCustomFormat.Text;
            else
                format = CmbFormat.SelectedItem?.ToString() ?? string.Empty;

            var language = CmbLanguage.SelectedItem?.ToString() ?? string.Empty;

            var languageCode = GetLanguageCode(language);

            // Only the zone Id goes into the tag, falling back to the local zone's Id when nothing
            // is selected.
            var timeZone = ((TimeZoneInfo)CmbTimeZone.SelectedItem ?? TimeZoneInfo.Local).Id;

            double addDays = TxtAddDays.Value ?? 0, addHours = TxtAddHours.Value ?? 0, addMinutes = TxtAddMinutes.Value ?? 0;

            if (!ValidateFields()) return;

            // AddAttribute drops empty values, so with the advanced box unchecked the two
            // InputDate attributes vanish. Offsets are written with the invariant culture so 1.5
            // never becomes "1,5". A result looks like <DateTime VarName="d"
            // DateTimeFormat="ddMMM" Language="en" AddOrRemoveDays="0" AddOrRemoveHours="0"
            // AddOrRemoveMinutes="0" TimeZone="…">text</DateTime>. Zero offsets are still emitted
            // because "0" is not empty.
            SpeedListEditor.UpdateTextAction(
                "<DateTime" +
                AddAttribute("VarName", varName) +
                (advancedInputDateFormatChecker ? AddAttribute("InputDateLanguage", inputDateLanguageCode) : string.Empty) +
                (advancedInputDateFormatChecker ? AddAttribute("InputDateFormat", inputDateFormat) : string.Empty) +
                AddAttribute("DateTimeFormat", format) +
                AddAttribute("Language", languageCode) +
                AddAttribute("AddOrRemoveDays", addDays.ToString(System.Globalization.CultureInfo.InvariantCulture)) +
                AddAttribute("AddOrRemoveHours", addHours.ToString(System.Globalization.CultureInfo.InvariantCulture)) +
                AddAttribute("AddOrRemoveMinutes", addMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture)) +
                AddAttribute("TimeZone", timeZone) +
                ">" + inputDateString + "</DateTime>");

            CloseButton_Click(null, null);
        }

        private string GetLanguageCode(string languageString)
        {
            if (string.IsNullOrWhiteSpace(languageString)) return string.Empty;

            // Relies on the "(xx) - Name" shape built by GetLanguages: characters 1 and 2 of "(en)
            // - English" give "en".
            return languageString.Substring(1, 2);
        }

        /// <summary>
        /// Returns an empty string for null, empty or whitespace-only values. Otherwise it returns
        /// a leading-space attribute with the trimmed value in double quotes, e.g. (" VarName", "
        /// x ") gives  VarName="x".
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return "";

            var newTxt = txt.Trim();

            return string.IsNullOrEmpty(newTxt) ? "" : " " + attribute + "=\"" + newTxt + "\"";
        }

        /// <summary>
        /// Omits the attribute when it holds its default. With revers false a value of "false" in
        /// any letter case is dropped; with revers true "true" is dropped. Any other trimmed text
        /// is written as is.
        /// </summary>
        private string AddTrueFalseAttribute(string attribute, string txt, bool revers = false)
        {
            if (string.IsNullOrEmpty(txt))
                return "";
            var newTxt = txt.Trim();
            string attributeText = string.Empty;
            if (revers)
                attributeText = string.IsNullOrEmpty(newTxt) || newTxt.ToLower() == "true" ? "" : " " + attribute + "=\"" + newTxt + "\"";
            else
                attributeText = string.IsNullOrEmpty(newTxt) || newTxt.ToLower() == "false" ? "" : " " + attribute + "=\"" + newTxt + "\"";

            return attributeText;
        }

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            _window.Close();
        }
        #endregion Custom Functions
        #region Control Events

        // Init UC
        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the variable name first since it is the only field without a default.
            Keyboard.Focus(TxtVarName);
            _window = Window.GetWindow(this);
            _window.KeyDown += Window_KeyDown;

            // Setup Languages
            var languageList = GetLanguages();
            CmbLanguage.ItemsSource = languageList;
            // Both language combos share one list and default to the first entry containing
            // "(en)", or to no selection if none exists.
            CmbLanguage.SelectedItem = languageList.FirstOrDefault(l => l.Contains("(en)"));
            CmbInputDateLanguage.ItemsSource = languageList;
            CmbInputDateLanguage.SelectedItem = languageList.FirstOrDefault(l => l.Contains("(en)"));


            var timeZoneList = GetTimeZones();
            CmbTimeZone.ItemsSource = timeZoneList;
            // Prefers the exact local zone, then the first zone with the same base UTC offset. If
            // neither matches the selection stays null and ValidateFields reports it.
            CmbTimeZone.SelectedItem = timeZoneList.FirstOrDefault(a => a.Equals(TimeZoneInfo.Local)) ?? timeZoneList.FirstOrDefault(l => l.BaseUtcOffset == TimeZoneInfo.Local.BaseUtcOffset);

            CmbFormat.ItemsSource = _standardDateFormats;
            CmbFormat.SelectedItem = _standardDateFormats.First();

            CmbInputDateFormat.ItemsSource = _standardDateFormats;
            CmbInputDateFormat.SelectedItem = _standardDateFormats.FirstOrDefault(f => f.Equals("ddMMM"));

            // Handlers are attached only after the defaults above are set, so filling the combos
            // does not trigger validation and preview; one explicit pass runs at the end instead.
            TxtVarName.TextChanged += Field_TextChanged;
            TxtCustomFormat.TextChanged += Field_TextChanged;
            TxtInputDate.TextChanged += Field_TextChanged;
            CmbFormat.SelectionChanged += Field_SelectionChanged;
            CmbLanguage.SelectionChanged += Field_SelectionChanged;
            CmbTimeZone.SelectionChanged += Field_SelectionChanged;

            CmbInputDateFormat.SelectionChanged += Field_SelectionChanged;
            CmbInputDateLanguage.SelectionChanged += Field_SelectionChanged;

            // Each offset is zeroed before its ValueChanged handler is attached, for the same
            // reason.
            TxtAddDays.Value = 0;
            TxtAddDays.ValueChanged += TxtAddTime_ValueChanged;
            TxtAddHours.Value = 0;
            TxtAddHours.ValueChanged += TxtAddTime_ValueChanged;
            TxtAddMinutes.Value = 0;
            TxtAddMinutes.ValueChanged += TxtAddTime_ValueChanged;

            // Init visibility
            CmbInputDateFormatLabel.Visibility = Visibility.Collapsed;
            // The advanced input date controls start hidden; checkAdvancedInputDateFormat_Checked
            // shows them later.
            CmbInputDateFormat.Visibility = Visibility.Collapsed;
            checkCustomInputDateFormat.Visibility = Visibility.Collapsed;
            TxtCustomInputDateFormat.Visibility = Visibility.Collapsed;
            LblErrCustomInputDateFormat.Visibility = Visibility.Collapsed;
            LabelInputDateLanguage.Visibility = Visibility.Collapsed;
            CmbInputDateLanguage.Visibility = Visibility.Collapsed;
            LblErrInputDateLanguage.Visibility = Visibility.Collapsed;

            ValidateFields();
            PreviewDateTime();
        }

        /// <summary>
        /// Escape closes the dialog and Enter submits. Both calls pass null arguments, which the
        /// target methods never read.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }
            else if (e.Key == Key.Return)
            {
                InsertCode_ButtonClick(null, null);
            }
        }

        List<TimeZoneInfo> GetTimeZones()
        {
            // Copies the system zone collection into a List so the combo's items and the default
            // lookup in uc_Loaded work on the same objects.
            return new List<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());
        }

        List<string> GetLanguages()
        {
            // Keeps neutral cultures whose parent is the invariant culture ("iv") and which have a
            // two-letter code, dropping those whose Windows three-letter name is "ZZZ". They are
            // sorted by English name and formatted as "(xx) - Name", the shape GetLanguageCode
            // expects.
            var languages = new System.Collections.ObjectModel.Collection<System.Globalization.CultureInfo>(System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures))
            .Where(c => !string.IsNullOrWhiteSpace(c.Name) && c.IsNeutralCulture && c.Parent.TwoLetterISOLanguageName == "iv" && c.TwoLetterISOLanguageName.Length == 2 && c.ThreeLetterWindowsLanguageName != "ZZZ")
            .Distinct()
            .OrderBy(c => c.EnglishName).Select(c => "(" + c.TwoLetterISOLanguageName + ") - " + c.EnglishName);
            
            return new List<string>(languages);
        }

        private void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
            PreviewDateTime();
        }

        private void Field_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ValidateFields();
            PreviewDateTime();
        }

        private void TxtAddTime_ValueChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {
            ValidateFields();
            PreviewDateTime();
        }

        private void checkCustomDateFormat_Checked(object sender, RoutedEventArgs e)
        {
            // The combo is disabled while a custom format is in use. PreviewDateTime still reads
            // it first but overrides it with the custom text.
            CmbFormat.IsEnabled = !checkCustomDateFormat.IsChecked.GetValueOrDefault(false);
        }

        private void checkCustomInputDateFormat_Checked(object sender, RoutedEventArgs e)
        {
            CmbInputDateFormat.IsEnabled = !checkCustomInputDateFormat.IsChecked.GetValueOrDefault(false);
        }

        private void TxtCustomFormat_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
            PreviewDateTime();
        }

        private void TxtCustomInputDateFormat_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
            PreviewDateTime();
        }

        private void checkAdvancedInputDateFormat_Checked(object sender, RoutedEventArgs e)
        {
            // An indeterminate check state counts as checked and shows the controls. The error
            // labels are left to ValidateFields, which shows them only while the section is
            // visible.
            var showOrHide = checkAdvancedInputDate.IsChecked.GetValueOrDefault(true) ? Visibility.Visible : Visibility.Collapsed;
            CmbInputDateFormatLabel.Visibility = showOrHide;
            CmbInputDateFormat.Visibility = showOrHide;
            checkCustomInputDateFormat.Visibility = showOrHide;
            TxtCustomInputDateFormat.Visibility = showOrHide;
            LabelInputDateLanguage.Visibility = showOrHide;
            CmbInputDateLanguage.Visibility = showOrHide;
            ValidateFields();
        }
        #endregion Control Events
    }
}
