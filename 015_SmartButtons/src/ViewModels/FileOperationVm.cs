/*
 * Backs a dialog that turns a chosen file mode, a file path and a variable name into a
 * FileOperation XML element. SelectedMode drives the field label, the watermark text and the
 * write-only options the view binds to. On submit, the path and the name are checked first. If
 * both are filled, the element is built and handed to SpeedListEditor.UpdateTextAction, and then
 * the window hosting FileOperationUC is closed. The path and name setters clear their own error
 * flags as soon as valid input arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Win32;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.Controls;
using SmartButtons.Controls.MagicButtonsDialogs;

namespace SmartButtons.ViewModels
{
    public class FileOperationVm : INotifyPropertyChanged
    {
        public const string Read = "Read";
        public const string Write = "Write";
        public const string Append = "Append";
        public const string Exists = "Exists";

        private string _selectedMode;
        private string _filePath;
        private string _variableName;
        private bool _showErrorMessage;
        private bool _showVariableErrorMessage;

        /// <summary>
        /// Modes in which the named variable receives a result. These modes write the name as
        /// VarName and label the field "Variable name", while Write and Append treat it as a
        /// Source.
        /// </summary>
        private readonly List<string> _readLablesList = new List<string> { Read, Exists };

        public FileOperationVm()
        {
            SubmitButtonClicked = new SmartButtons.Classes.RelayCommand(ExecuteSubmitButtonClicked);
            BrowseCommand = new SmartButtons.Classes.RelayCommand(BrowseCommandExecuted);
        }

        private void BrowseCommandExecuted(object obj)
        {
            var oFileDialog = new OpenFileDialog()
            {
                Filter = "All files (*.*)|*.*"
            };

            // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves
            // FilePath as it was.
            if (oFileDialog.ShowDialog() != true)
                return;

            FilePath = oFileDialog.FileName;
        }

        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                // The error is cleared only while it is shown and only for a non-empty path.
                // Setting the path to empty never raises the error; only submit does.
                if (ShowErrorMessage && !string.IsNullOrEmpty(_filePath))
                {
                    ShowErrorMessage = false;
                }
                RaisePropertyChanged("FilePath");
            }
        }

        public string VariableName
        {
            get => _variableName;
            set
            {
                _variableName = value;
                // Mirrors the FilePath setter by hiding the name error once a non-empty name
                // arrives.
                if (ShowVariableErrorMessage && !string.IsNullOrEmpty(_variableName))
                {
                    ShowVariableErrorMessage = false;
                }
            }
        }
        public bool IsOverwrite { get; set; }
        public bool IsReadOrWriteAsCollection { get; set; }

        public bool ShowVariableErrorMessage
        {
            get => _showVariableErrorMessage;
            set
            {
                _showVariableErrorMessage = value;
                RaisePropertyChanged("ShowVariableErrorMessage");
            }
        }

        public bool ShowErrorMessage
        {
            get => _showErrorMessage;
            set
            {
                _showErrorMessage = value;
                RaisePropertyChanged("ShowErrorMessage");
            }
        }

        private void ExecuteSubmitButtonClicked(object obj)
        {
            // Both flags are reset and re-evaluated together, so an empty path and an empty name
            // are reported at the same time rather than one after another.
            ShowErrorMessage = false;
            ShowVariableErrorMessage = false;
            if (string.IsNullOrEmpty(FilePath))
            {
                ShowErrorMessage = true;
            }
            if (string.IsNullOrEmpty(VariableName))
            {
                ShowVariableErrorMessage = true;
            }
            if (ShowVariableErrorMessage || ShowErrorMessage)
                return;

            RaisePropertyChanged("ShowErrorMessage");


            // Example: mode Write with IsOverwrite and IsReadOrWriteAsCollection set gives
            // Mode="Write", a CDATA FilePath child, Source, Overwrite="True" and
            // CollectionToString="True". Exists gets only Mode, FilePath and VarName.
            var element = new XElement("FileOperation",
             new XAttribute("Mode", _selectedMode));
            // CDATA keeps characters such as & or < in the path from needing escaping.
            element.Add(new XElement("FilePath", new XCData(FilePath)));

            element.Add(_readLablesList.Any(l => string.Equals(l, _selectedMode))
                ? new XAttribute("VarName", VariableName ?? string.Empty)
                : new XAttribute("Source", VariableName));

            if (string.Equals(_selectedMode, Write))
            {
                // bool.ToString produces "True" or "False".
                element.Add(new XAttribute("Overwrite", IsOverwrite.ToString()));
            }

            // The collection flag maps to StringToCollection for Read and to CollectionToString
            // for Write and Append. For Exists it adds nothing.
            if (IsReadOrWriteAsCollection)
            {
                if (string.Equals(_selectedMode, Read))
                {
                    element.Add(new XAttribute("StringToCollection", "True"));
                }
                else if (string.Equals(_selectedMode, Write) || string.Equals(_selectedMode, Append))
                {
                    element.Add(new XAttribute("CollectionToString", "True"));
                }
            }

            SpeedListEditor.UpdateTextAction.Invoke(element.ToString());

            // Closes the first Smartpoint window whose content is a FileOperationUC. If none is
            // found, nothing is closed.
            UIHelper.Instance.SmartpointWindows.FirstOrDefault(a => a.Content is FileOperationUC)?.Close();
        }

        public ICommand SubmitButtonClicked { get; set; }
        public ICommand BrowseCommand { get; set; }

        public object SelectedMode
        {
            get
            {
                return _selectedMode;
            }
            set

            {
                // A ComboBoxItem with null content falls back to Read. A value of any type other
                // than ComboBoxItem or string leaves the mode unchanged, but the notifications
                // below still fire.
                if (value is ComboBoxItem comboBoxItem)
                {
                    _selectedMode = comboBoxItem.Content?.ToString() ?? Read;
                }
                else if (value is string)
                {
                    _selectedMode = value.ToString();
                }
                // The derived properties below read _selectedMode, so they are re-notified here to
                // make the bound label, watermark and write-only controls follow the new mode.
                RaisePropertyChanged(nameof(SelectedMode));
                RaisePropertyChanged(nameof(IsWriteSelected));
                RaisePropertyChanged(nameof(VariableFieldText));
                RaisePropertyChanged(nameof(VariableWaterMarkText));
            }
        }

        /// <summary>
        /// True only for Write, the one mode that emits an Overwrite attribute.
        /// </summary>
        public bool IsWriteSelected => string.Equals(_selectedMode, Write);

        public string VariableFieldText => _readLablesList.Any(l => string.Equals(l, _selectedMode))
            ? "Variable name"
            : "Source";


        public string VariableWaterMarkText
        {
            get
            {
                // Any mode outside the four constants, including an unset one, yields an empty
                // watermark.
                switch (_selectedMode)
                {
                    case Read:
                        return "This variable will get file content.";
                    case Write:
                        return "The content or variable will be written to the specified file.";
                    case Append:
                        return "The content or variable will be appended to the specified file.";
                    case Exists:
                        return "This variable will get 'True' if file exists or 'False' if it does not exists.";
                    default:
                        return string.Empty;
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
