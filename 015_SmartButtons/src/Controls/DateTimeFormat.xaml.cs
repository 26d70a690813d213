/*
 * Lets the user pick a date/time format string and a language, then closes its own host window.
 * The control binds to itself, so the XAML reads the language list and the Localization default
 * from its own properties, and SubmitCommand is the only way a Format value gets set. The format
 * comes either from a free-text box, when the custom check box is ticked, or from the selected
 * combo item. Callers read Format once the host window has closed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SmartButtons.Classes;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for DateTimeFormat.xaml
    /// </summary>
    public partial class DateTimeFormat : INotifyPropertyChanged
    {
        public ICommand SubmitCommand { get; set; }
        public string Localization { get; set; }
        public string Format { get; internal set; }

        private List<KeyValuePair<string, string>> _allLocalizations;

        /// <summary>
        /// Built on first use and cached. It is rebuilt only while the cached list is null or
        /// empty. Neutral cultures are grouped by two-letter code, keeping one culture per code.
        /// Each item becomes a pair such as "en" and "English (en)". The code "iv", used by the
        /// invariant culture, is left out.
        /// </summary>
        public List<KeyValuePair<string, string>> AllLocalizations =>
        _allLocalizations != null && _allLocalizations.Any() ? _allLocalizations : (_allLocalizations = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
            .GroupBy(a => a.TwoLetterISOLanguageName).Select(a => a.FirstOrDefault()).Select(a => new KeyValuePair<string, string>(a.TwoLetterISOLanguageName, $"{a.DisplayName} ({a.TwoLetterISOLanguageName})")).Where(a => a.Key != "iv")
            .ToList());

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        } 
        #endregion

        public DateTimeFormat()
        {
            InitializeComponent();
            this.DataContext = this;
            SubmitCommand = new RelayCommand(SubmitCommandExecuted);
            // Defaults to the two-letter code of the thread's current culture, such as "de" under
            // German settings.
            Localization = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        private void SubmitCommandExecuted(object obj)
        {
            // When the check box is not ticked, the combo must have a ComboBoxItem selected, or
            // the cast or Content lookup throws. The window is then closed by searching the
            // helper's open windows for one whose Content is a DateTimeFormat.
            Format = IsCustomFormatCheckBox.IsChecked == true ? CustomFormat.Text : ((System.Windows.Controls.ComboBoxItem)FormatCombo.SelectedItem).Content.ToString();
            UIHelper.Instance.SmartpointWindows.FirstOrDefault(a => a.Content is DateTimeFormat)?.Close();
        }
    }
}
