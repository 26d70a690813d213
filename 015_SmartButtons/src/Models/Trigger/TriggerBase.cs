/*
 * Holds the bindable, JSON-serialized settings for one trigger: what it reacts to, how a terminal
 * command is matched, and which action and values it handles. Each setter stores its value and
 * raises PropertyChanged. TerminalCommand and SelectedMatchType together keep the command
 * upper-cased unless the match type is RegEx. SelectedTriggerType and SelectedMatchType together
 * choose the watermark text, which is marked JsonIgnore, so only trigger data is serialized.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;

namespace SmartButtons.Models.Trigger
{
    public class TriggerBase : ITrigger, INotifyPropertyChanged
    {
        private string _handleVarName;
        private TriggerType _selectedTriggerType;
        private HandleActionType _selectedHandleActionType;
        private bool _postAction;
        private CommandMatchType _selectedMatchType;
        private string _handleValue;
        private string _terminalCommand;
        private EndTransactionType _selectedEndTransactionType;
        /// <summary>
        /// The starting text equals what SetTerminalTextBoxWatermark produces for a plain terminal
        /// command match.
        /// </summary>
        private string _terminalTextBoxWatermark = "Command...";
        private bool _ignoreCancelRequest;

        [JsonIgnore]
        public string TerminalTextBoxWatermark
        {
            get => _terminalTextBoxWatermark;
            set
            {
                _terminalTextBoxWatermark = value;
                OnPropertyChanged("TerminalTextBoxWatermark");
            }
        }
        public HandleActionType SelectedHandleActionType
        {
            get => _selectedHandleActionType;
            set
            {
                _selectedHandleActionType = value;
                OnPropertyChanged("SelectedHandleActionType");
            }
        }

        public bool PostAction
        {
            get => _postAction;
            set
            {
                _postAction = value;
                OnPropertyChanged("PostAction");
            }
        }

        public string HandleVarName
        {
            get => _handleVarName;
            set
            {
                _handleVarName = value;
                OnPropertyChanged("HandleVarName");
            }
        }

        public string HandleValue
        {
            get => _handleValue;
            set
            {
                _handleValue = value;
                OnPropertyChanged("HandleValue");
            }
        }

        public EndTransactionType SelectedEndTransactionType
        {
            get => _selectedEndTransactionType;
            set
            {
                _selectedEndTransactionType = value;
                OnPropertyChanged("SelectedEndTransactionType");
            }
        }

        public string TerminalCommand
        {
            get => _terminalCommand;
            set
            {
                _terminalCommand = value;
                // Outside RegEx matching, any lower-case letter causes the whole command to be
                // upper-cased, so "abc" is stored as "ABC". In RegEx mode the case is kept,
                // because upper-casing a pattern can change its meaning (\d would become \D).
                if (SelectedMatchType != CommandMatchType.RegEx && !String.IsNullOrEmpty(_terminalCommand) && _terminalCommand.Any(char.IsLower))
                {
                    _terminalCommand = _terminalCommand.ToUpper();
                }
                OnPropertyChanged("TerminalCommand");
            }
        }

        public TriggerType SelectedTriggerType
        {
            get => _selectedTriggerType;
            set
            {
                _selectedTriggerType = value;
                SetTerminalTextBoxWatermark();
                OnPropertyChanged("SelectedTriggerType");
            }
        }

        /// <summary>
        /// Order -2 makes Json.NET write this property before properties with the default order.
        /// When that JSON is read back, the match type is therefore set before TerminalCommand, and
        /// the command's setter applies the right mode.
        /// </summary>
        [JsonProperty(Order = -2)]
        public CommandMatchType SelectedMatchType
        {
            get => _selectedMatchType;
            set
            {
                _selectedMatchType = value;
                // Switching to any non-RegEx type upper-cases an existing command through the
                // TerminalCommand setter, which also raises that property's change event.
                // Switching to RegEx leaves the text unchanged.
                if (_selectedMatchType != CommandMatchType.RegEx && !String.IsNullOrEmpty(_terminalCommand))
                {
                    TerminalCommand = _terminalCommand.ToUpper();
                }
                SetTerminalTextBoxWatermark();

                OnPropertyChanged("SelectedMatchType");


            }
        }

        public bool IgnoreCancelRequest
        {
            get => _ignoreCancelRequest;
            set
            {
                _ignoreCancelRequest = value;
                OnPropertyChanged(nameof(IgnoreCancelRequest));
            }
        }

        /// <summary>
        /// The trigger type picks "Command" or "Response" wording and the match type picks plain or
        /// regular-expression text. For example, TerminalCommand with RegEx shows "Command regular
        /// exp", while any other trigger type with a plain match shows "Response...".
        /// </summary>
        private void SetTerminalTextBoxWatermark()
        {
            if (_selectedTriggerType == TriggerType.TerminalCommand)
            {
                TerminalTextBoxWatermark = _selectedMatchType == CommandMatchType.RegEx ? @"Command regular exp" : "Command...";
            }
            else
            {
                TerminalTextBoxWatermark = _selectedMatchType == CommandMatchType.RegEx ? @"Response regular exp" : "Response...";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
