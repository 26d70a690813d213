/*
 * A Telerik watermark text box that checks its text against a list of IRule objects on each key
 * release and on ValidateNow. It also takes part in dynamic forms through ControlStateChanged and
 * SetControlState. Validate collects messages into Errors, and the Errors setter derives
 * HasErrors. The HasErrors setter always raises ValidationStatusChanged. Only when the value flips
 * does it toggle bottom errors and resize the box. Text changes and lost focus send the current
 * text as ControlStateChanged when VariableName is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using SmartButtons.Models.Rules;
using Telerik.Windows.Controls;

namespace SmartButtons.Controls
{
    public partial class ValidatedTextBox : RadWatermarkTextBox, INotifyPropertyChanged, INotifyValidationChanged, IControlBehaviorChanged
    {
        /// <summary>
        /// NaN until Loaded records ActualHeight. In WPF a Height of NaN means automatic sizing.
        /// </summary>
        private double _initialHeight = double.NaN;
        private bool _hasBottomErrors;
        private bool _hasErrors;
        private List<string> _errors;
        private RadWatermarkTextBox _textBoxInTemplate;

        public ValidatedTextBox()
        {
            // Rules has only a getter, so callers add rules to this list rather than replace it.
            Rules = new List<IRule>(); 
            DataContext = this;
            InitializeComponent();
            PreviewKeyUp += OnPreviewKeyUp;
            Loaded += (sender, args) =>
            {          
                _initialHeight = ActualHeight;   
                // Can be null if the template has no element of that name, so later uses check for
                // it.
                _textBoxInTemplate = Template.FindName("TextBoxInTemplate", this) as RadWatermarkTextBox;
                FireEvent(BehaviorChangeType.IsLoading);


            };
        }

        public event EventHandler<ValidationStatusChangedEventArgs> ValidationStatusChanged;

        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;

        public bool IsCustomView { get; set; }

        public bool HasBottomErrors
        {
            get => !IsCustomView && _hasBottomErrors;
            set
            {
                _hasBottomErrors = !IsCustomView && value;
                OnPropertyChanged("HasBottomErrors");
            }
        }

        public bool HasErrors
        {
            get => _hasErrors;
            set
            {
                // Raised before the equality check, so every assignment to Errors reports a
                // status, even when it has not changed.
                OnValidationStatusChanged(new ValidationStatusChangedEventArgs() {Uid = this.Uid,IsValid = !value, ValidationErrors = Errors });
                if (_hasErrors == value) return;

                _hasErrors = value;
                HasBottomErrors = _hasErrors;
                OnPropertyChanged("HasErrors");
                // With errors the height becomes automatic so the box can grow for messages, and
                // without errors it returns to the loaded height. Before Loaded both cases are
                // NaN.
                Height = _hasErrors ? double.NaN : _initialHeight;
                if (_textBoxInTemplate != null)
                {
                    // Keeps the inner editor at its loaded height, so only the outer control
                    // grows.
                    _textBoxInTemplate.Height = _initialHeight;
                }
            }
        }

        public List<string> Errors
        {
            get => _errors;
            set
            {
                _errors = value;
                // Null or an empty list both mean no errors.
                HasErrors = _errors != null && _errors.Any();
                OnPropertyChanged("Errors");
            }
        }

        public List<IRule> Rules { get; }

        public string VariableName { get; set; }

        public EnumFieldType FieldType => EnumFieldType.TextBox;

        public List<IControlBehaviorChanged> LinkedControls
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public KeyValuePair<string, string> InputVariable { get; set; }
        public bool HasInputVariable => !InputVariable.Equals(new KeyValuePair<string, string>());

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public void SelectAll()
        {
            if (Template.FindName("TextBoxInTemplate", this) is RadWatermarkTextBox innerTextBox)
            {
                // Focus moves to the inner editor first, so the selection applies to the box that
                // has the keyboard.
                Keyboard.Focus(innerTextBox);
                innerTextBox.SelectAll();
            }
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            // OriginalSource can be the inner template box rather than this control; its text is
            // what gets validated.
            var sourceTextBox = (RadWatermarkTextBox) keyEventArgs.OriginalSource;
            Validate(sourceTextBox.Text);
        }

        private void Validate(string text)
        {
            var validationErrors = new List<string>();
            // A hidden or disabled box gets an empty list, which clears any shown errors.
            if (Visibility == Visibility.Visible && IsEnabled)
            {
                foreach (var rule in Rules)
                {
                    // Every rule runs, so all failing messages are gathered in rule order.
                    // Example: two failing rules give two messages and HasErrors true.
                    rule.Validate(text);
                    if (!rule.IsValid)
                    {
                        validationErrors.Add(rule.ErrorMessage);
                    }
                }
            }

            Errors = validationErrors;
        }

        public void ValidateNow()
        {
            Validate(Text);
        }

        private void RadWatermarkTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            FireEvent(BehaviorChangeType.ControlStateChanged);
        }

        private void FireEvent(BehaviorChangeType behaviorChangeType)
        {
            if (string.IsNullOrEmpty(VariableName))
            {
                return;
            }
            OnControlStateChanged(new BehaviourChangeArgs() { BehaviourChangeType = behaviorChangeType, ControlData = Text, ControlType = FieldType, ControlId = VariableName });
        }
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            // Only EnumFieldProperty.Value returns the text; any other property gives an empty
            // string.
            if (fieldProperty == EnumFieldProperty.Value)
            {
                return Text;
            }
            return string.Empty;
        }

        private void RadWatermarkTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            FireEvent(BehaviorChangeType.ControlStateChanged);
        }

        public void SetControlState(object args, BehaviorChangeType behaviorChangeType)
        {
            // Arguments that are not a FieldBehaviourAction are ignored entirely, including the
            // helper call.
            if (!(args is FieldBehaviourAction))
            {
                return;
            }
            DynamicFieldsHelper.SetControlState(this, args);
            Enum.TryParse(args.ToString(), out FieldBehaviourAction fieldBehaviourAction);
            if (fieldBehaviourAction == FieldBehaviourAction.Disable || fieldBehaviourAction == FieldBehaviourAction.Hide)
            {
                // Disabling or hiding clears the errors, and through HasErrors this raises a valid
                // status.
                Errors = new List<string>(); 
            }
            else if (behaviorChangeType != BehaviorChangeType.IsLoading)
            {
                ValidateNow();
            }
        }

        protected virtual void OnValidationStatusChanged(ValidationStatusChangedEventArgs e)
        {
            var handler = ValidationStatusChanged;
            handler?.Invoke(this, e);
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            EventHandler<BehaviourChangeArgs> handler = ControlStateChanged;
            handler?.Invoke(this, e);
        }

    }
}
