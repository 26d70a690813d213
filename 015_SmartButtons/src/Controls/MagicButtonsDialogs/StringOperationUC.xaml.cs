/*
 * Dialog control that builds a `<StringOperation>` XML element from a source string, a result
 * variable name and the selected operation type. The arguments inside that element come from a
 * `StringOperation` object that is shared across operation types. When submitted, the XML goes to
 * `SpeedListEditor.UpdateTextAction` and the dialog's window is closed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for StringOperationUC.xaml
    /// </summary>
    public partial class StringOperationUC : UserControl, INotifyPropertyChanged
    {
        private StringOperation _stringOperation;
        private string _selectedOperationType = "CharacterCasing";

        /// <summary>
        /// The order here is the order of the operation list shown to the user. The names are
        /// written verbatim as the Type attribute.
        /// </summary>
        private readonly List<string> _allOperations = new List<string>
        {
            "CharacterCasing", "StringLength", "Trim", "Replace", "Substring", "IndexOf", "Regex"
        };
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;
        /// <inheritdoc />
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ICommand SubmitCommand { get; set; }
        public string StringSource { get; set; }
        public string VariableName { get; set; }

        public double LabelWidth { get { return 150; } }

        public List<string> OperationTypes
        {
            get
            {
                return _allOperations;
            }
        }
        public string SelectedOperationType
        {
            get
            {
                return _selectedOperationType;
            }
            set
            {
                // Notifies only when the value actually changes.
                if (_selectedOperationType != value)
                {
                    _selectedOperationType = value;
                    OnPropertyChanged("SelectedOperationType");
                }
            }
        }
        public StringOperation ContentPresenterBindingContext
        {
            get
            {
                // Created on first read and then reused, so values entered for one operation type
                // survive switching to another.
                if (_stringOperation == null)
                {
                    _stringOperation = new StringOperation();
                }
                return _stringOperation;
            }
            set
            {
                _stringOperation = value;
                OnPropertyChanged("ContentPresenterBindingContext");
            }
        }
        public StringOperationUC()
        {
            SubmitCommand = new RelayCommand(SubmitCommandExecuted);
            // The control is its own binding source, so the submit command and properties bind
            // directly.
            DataContext = this;
            InitializeComponent();
        }
        private void SubmitCommandExecuted(object obj)
        {
            var xmlGenerated = new StringBuilder();
            // A blank source, or one wrapped in square brackets such as "[Total]", goes into a
            // Source attribute. Any other text, for example "hello <b>", goes into a CDATA
            // `<Source>` element.
            bool sourceAsAttribute = string.IsNullOrWhiteSpace(StringSource) || (StringSource.StartsWith("[") && StringSource.EndsWith("]"));

            xmlGenerated.AppendLine("<StringOperation Type=\"" + SelectedOperationType + "\" VarName=\"" + VariableName + "\"" + (sourceAsAttribute ? (" Source=\"" + StringSource + "\"") : string.Empty) + ">");
            if (!sourceAsAttribute)
            {
                xmlGenerated.AppendLine("<Source><![CDATA[" + StringSource + "]]></Source>");
            }
            // StringLength takes no arguments, so its `<Arguments>` block is left out. The
            // comparison ignores case.
            if (!string.Equals(SelectedOperationType, "StringLength", System.StringComparison.OrdinalIgnoreCase))
            {
                xmlGenerated.AppendLine("<Arguments>");
                xmlGenerated.AppendLine(ContentPresenterBindingContext.GetXml(SelectedOperationType));
                xmlGenerated.AppendLine("</Arguments>");
            }
            xmlGenerated.AppendLine("</StringOperation>");
            SpeedListEditor.UpdateTextAction(xmlGenerated.ToString());

            Close();
        }

        private void Close()
        {
            // Finds the first registered window whose content has this control's exact runtime
            // type, then closes it if one is found.
            var window = UIHelper.Instance.SmartpointWindows.FirstOrDefault(a => a.Content.GetType() == GetType());
            window?.Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts keyboard focus on the source text box once the control is shown.
            TextStringSource.Focus();
        }
    }
}
