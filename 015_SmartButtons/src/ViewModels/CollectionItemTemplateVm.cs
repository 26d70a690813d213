/*
 * Drives a dialog where a template is built from variables and turned into one placeholder
 * expression. Editing the template text, the key text or the key checkbox rebuilds the combined
 * template string. That string goes through the preview delegate given at construction, and the
 * result is stored in PreviewValue. The insert command puts a braced variable id at the caret of
 * an editor. The submit command builds Output from the variable name, the first/last/all choice
 * and both texts, then closes the dialog window. The three segment flags act as a group in which
 * exactly one stays true.
 */
using ICSharpCode.AvalonEdit;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Models.GdsVariablesTemplate;
using SmartButtons.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ViewModels
{
    public class CollectionItemTemplateVm : SimpleViewModelBase
    {
        private string _variablesHeaderName = "Possible variables";
        private readonly string _gdsVariableName;
        private string _previewValue;
        private string _templateContent;
        private string _templateKeyContent;
        private bool _isLastOnlySelected;
        private bool _isFirstOnlySelected;
        private bool _checkBoxDefineKey;
        private string _variablesUsageInfo = "Click on variable below to add it into selected position or drag&drop into template editor";
        private bool _allAirSegmentsSelected = true;

        public string VariablesHeaderName
        {
            get => _variablesHeaderName;
            set
            {
                _variablesHeaderName = value;
                OnPropertyChanged(nameof(VariablesHeaderName));
            }
        }

        /// <summary>
        /// When set, insertions go to this editor instead of the editor passed with the command.
        /// </summary>
        public TextEditor LastFocusedTextEditor { get; set; }
        public bool CheckBoxDefineKey
        {
            get => _checkBoxDefineKey;
            set
            {
                _checkBoxDefineKey = value;
                // This setter raises no change event for the checkbox itself. It only refreshes
                // the preview, because the key part is joined in only while the box is checked.
                PreviewValue = PreviewFunction(ConstructTemplateString());
            }
        }
        public string VariablesUsageInfo
        {
            get => _variablesUsageInfo;
            set
            {
                _variablesUsageInfo = value;
                OnPropertyChanged(nameof(VariablesUsageInfo));
            }
        }

        /// <summary>
        /// Holds only the items not marked hidden. It is null when the constructor receives null
        /// items.
        /// </summary>
        public GdsItemTemplate[] TemplateVariables { get; }
        public string PreviewValue
        {
            get => _previewValue;
            set { _previewValue = value; OnPropertyChanged(nameof(PreviewValue)); }
        }

        public string InfoMessage { get; set; }

        public bool IsLastOnlySelected
        {
            get => _isLastOnlySelected;
            set
            {
                // Together with the guards in the other two setters, this keeps exactly one of the
                // three flags true, starting from all segments. This flag cannot be turned off
                // directly while it is the only one set: with All false and First false, the
                // setter returns. Example: setting Last true from the start state sets Last. The
                // call that clears First then returns because the value is unchanged, and clearing
                // All passes its guard because Last is now true.
                if (!AllAirSegmentsSelected && IsFirstOnlySelected == false) return;

                if (_isLastOnlySelected == value) return;

                    _isLastOnlySelected = value;
                    OnPropertyChanged(nameof(IsLastOnlySelected));
                if (value)
                {
                    IsFirstOnlySelected = false;
                    AllAirSegmentsSelected = false;
                }
            }
        }

        public bool IsFirstOnlySelected
        {
            get => _isFirstOnlySelected;
            set
            {
                // Mirrors the Last setter. From the Last-only state, setting First true passes the
                // guard because Last is true. It then clears Last, and the call that clears All
                // returns because All is already false.
                if (!AllAirSegmentsSelected && IsLastOnlySelected == false) return;

                if (_isFirstOnlySelected == value) return;

                    _isFirstOnlySelected = value;
                    OnPropertyChanged(nameof(IsFirstOnlySelected));
                if (value)
                {
                    IsLastOnlySelected = false;
                    AllAirSegmentsSelected = false;
                }
            }
        }

        public bool AllAirSegmentsSelected
        {
            get => _allAirSegmentsSelected;

            set
            {
                // Refused while neither First nor Last is set. That is the state where All is
                // already the only true flag, so All cannot be cleared directly.
                if (!IsLastOnlySelected && !IsFirstOnlySelected) return;

                if (_allAirSegmentsSelected == value) return;
                _allAirSegmentsSelected = value;
                OnPropertyChanged(nameof(AllAirSegmentsSelected));
                if (value)
                {
                    IsFirstOnlySelected = false;
                    IsLastOnlySelected = false;
                }
            }
        }

        public string TemplateKeyContent
        {
            get => _templateKeyContent;
            set
            {
                _templateKeyContent = value;
                OnPropertyChanged(nameof(TemplateKeyContent));
                PreviewValue = PreviewFunction(ConstructTemplateString());
            }
        }

        public string TemplateContent
        {
            get => _templateContent;
            set
            {
                _templateContent = value;
                OnPropertyChanged(nameof(TemplateContent));
                PreviewValue = PreviewFunction(ConstructTemplateString());
            }
        }

        private string ConstructTemplateString()
        {
            // The double asterisk separates template from key, in the same form SubmitCommand
            // writes.
            if (CheckBoxDefineKey)
            {
                return _templateContent + "**" + _templateKeyContent;
            }
            else
            {
                return _templateContent;
            }
        }

        public string Output { get; set; }
        /// <summary>
        /// Set once in the constructor. Every text or checkbox change calls it, so it must be
        /// supplied before any of those setters runs.
        /// </summary>
        private Func<string, string> PreviewFunction { get; }

        public ICommand SubmitCommand { get; set; }
        public ICommand InsertCommand { get; set; }

        public CollectionItemTemplateVm(IEnumerable<GdsItemTemplate> items, string infoMessage, Func<string, string> previewFunction, string gdsVariableName)
        {
            _gdsVariableName = gdsVariableName;
            TemplateVariables = items?.Where(p => p.IsHidden == false).ToArray();
            InfoMessage = infoMessage;
            PreviewFunction = previewFunction;
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            InsertCommand = new Fenvato.MvvmHelper.RelayCommand(InsertCommandExecuted);
            SubmitCommand = new Fenvato.MvvmHelper.RelayCommand(SubmitCommandExecuted);
        }

        private void SubmitCommandExecuted(object obj)
        {
            var keyFirstLast = string.Empty;

            if (!AllAirSegmentsSelected)
            {
                // The check tests Last before First, and the prefix is added only when All is off.
                // Example: choosing First puts "first - " before the template.
                keyFirstLast = IsLastOnlySelected ? "last - " : (IsFirstOnlySelected ? "first - " : string.Empty);
            }

            // Line breaks are removed so the output is one line. A null TemplateContent yields an
            // empty template, while a null key only yields "**". Example: name "SEG", Last chosen, template
            // "{A}\r\n{B}", key off gives "%SEG(last - {A}{B})%".
            var stringTemplate = TemplateContent?.Replace("\r\n", string.Empty) ?? string.Empty;
            var stringKeyTemplate = string.Empty;
            
            if (CheckBoxDefineKey)
            {
                stringKeyTemplate = "**" + TemplateKeyContent?.Replace("\r\n", string.Empty);
            }

            // Output is assigned before the window lookup, so it is set even if no matching window
            // is open.
            Output = "%" + _gdsVariableName + "(" + keyFirstLast + stringTemplate + stringKeyTemplate + ")%";

            // Closes the first open window whose content is a CollectionItemTemplate view. If
            // there is none, nothing is closed.
            UIHelper.Instance.SmartpointWindows.FirstOrDefault(a => a.Content is CollectionItemTemplate)?.Close();
        }

        private void InsertCommandExecuted(object obj)
        {
            // The command parameter is expected as an array with an editor at index 0 and the
            // clicked template item at index 1.
            var values = (object[])obj;
            TextEditor textEditor = null;
            if (LastFocusedTextEditor != null)
            {
                textEditor = LastFocusedTextEditor;
            }
            else
            {
                textEditor = values[0] as TextEditor;
            }
            var gdsItemTemplate = values[1] as GdsItemTemplate;

            if (textEditor == null || gdsItemTemplate == null)
            {
                return;
            }

            var fName = "{" + gdsItemTemplate.Id + "}";
            // Date-time items open a format dialog first. If the dialog returns no format, the
            // plain braced id is kept.
            if (gdsItemTemplate.IsDateTime)
            {
                var dateTimeFormatter = new DateTimeFormat();
                Helper.ShowSmartPointWindow(dateTimeFormatter, "Date-time format settings");
                if (!string.IsNullOrEmpty(dateTimeFormatter.Format))
                {
                    fName = "{" + gdsItemTemplate.Id + "(" + dateTimeFormatter.Format + ", " + dateTimeFormatter.Localization + ")}";
                }
            }

            var text = textEditor.Text;
            var insertPosition = textEditor.CaretOffset;
            // The whole text is reformatted after the insert. The caret then moves to the old
            // offset plus the length of the inserted text. Example: caret 10 and "{DEP}" give
            // caret 15.
            textEditor.Text = Helper.MakeXmlPretty(text.Insert(textEditor.CaretOffset, fName));
            textEditor.CaretOffset = insertPosition + fName.Length;
        }
    }
}
