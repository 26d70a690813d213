/*
 * Shows ComboBoxElements items and can require a choice other than the first item, showing an
 * error border and text when that check fails and reporting validity and values to listeners. On
 * the first Loaded event it records the first item's text, finds the inner FilterableComboBox
 * named MainTb, keeps its starting height, applies the start index and raises ControlStateChanged
 * as IsLoading. Only after that does it subscribe to inner selection changes. SetControlState lets
 * behaviours clear the error on Disable or Hide, or revalidate for other actions.
 */
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using SmartButtons.Models.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for ComboBoxWithComment.xaml
    /// </summary>
    public partial class ComboBoxWithComment : INotifyPropertyChanged, INotifyValidationChanged, IControlBehaviorChanged
    {
        private bool _isLoaded;
        /// <summary>
        /// Lets the first TextChanged pass without validation, so text set while the control fills
        /// itself does not mark it invalid. It is set on that first event whether or not the box is
        /// editable.
        /// </summary>
        private bool _firstTextChanged;
        /// <summary>
        /// Holds NaN until the first Loaded event stores ActualHeight. NaN means automatic height
        /// in WPF, so restoring it before load leaves the height on auto.
        /// </summary>
        private double _initialHeight = Double.NaN;

        public bool IsCustomView { get; set; }

        /// <summary>
        /// Reads and stores false whenever IsCustomView is true. Because the masked value is
        /// stored, switching IsCustomView off later does not bring back an error that was
        /// suppressed earlier.
        /// </summary>
        public bool HasBottomErrors
        {
            get => !IsCustomView && _hasBottomErrors;
            set
            {
                _hasBottomErrors = !IsCustomView && value;
                OnPropertyChanged();
            }
        }

        public Visibility ErrorBorderVisibility
        {
            get => _errorBorderVisibility;

            set
            {
                _errorBorderVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Copied to the inner combo box once, during the first Loaded event; this class passes on
        /// no later change.
        /// </summary>
        public static readonly DependencyProperty OnlyValuesInListProperty =
            DependencyProperty.Register("OnlyValuesInList", typeof(bool),
                typeof(ComboBoxWithComment), new UIPropertyMetadata(default(bool)));

        public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register("ErrorText",
            typeof(string), typeof(ComboBoxWithComment), new UIPropertyMetadata());

        Visibility _errorBorderVisibility;
        FilterableComboBox _comboBoxTemplate;
        private bool _hasBottomErrors;

        /// <summary>
        /// When true, showing the first item's text fails validation; when false, ValidateSelection
        /// always reports valid.
        /// </summary>
        public static readonly DependencyProperty IsFirstItemSelectionBlockedProperty =
            DependencyProperty.Register("IsFirstItemSelectionBlocked",
                typeof(bool), typeof(ComboBoxWithComment), new UIPropertyMetadata(default(bool)));

        /// <summary>
        /// A call with no arguments, and creation from XAML, bind to this empty constructor rather
        /// than the optional-parameter one, so they skip InitializeComponent and the Loaded setup.
        /// </summary>
        public ComboBoxWithComment()
        {
        }

        /// <summary>
        /// Null until the first Loaded event, then the first item's text or an empty string. While
        /// it is null, SetControlState does nothing beyond the helper call.
        /// </summary>
        private string _firstElementText;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxWithComment" /> class.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        public ComboBoxWithComment(int selectedIndex = 0)
        {
            this.InitializeComponent();
            this.ErrorBorderVisibility = Visibility.Collapsed;

            this.Loaded += (sender, args) =>
            {
                // Setup runs once; later Loaded events (e.g. after unload/reload) keep the current state.
                if (_firstElementText != null)
                {
                    return;
                }

                // Cast throws InvalidCastException if any item is not a ComboBoxElements. With no
                // items the first text is empty, so an empty Text later counts as the first item:
                // "" equals "", which makes isValid false.
                var lista = this.Items.Cast<ComboBoxElements>().ToList();
                _firstElementText = lista.Any() ? lista[0].ItemTextBlock : string.Empty;
                // Null if the template has no MainTb part or that part is not a
                // FilterableComboBox. In that case no selection handler is attached and _isLoaded
                // stays false.
                _comboBoxTemplate = Template.FindName("MainTb", this) as FilterableComboBox;
                _initialHeight = ActualHeight;
                // Applied before the inner SelectionChanged handler exists, so this start
                // selection is reported only by the IsLoading event that follows.
                this.SelectedIndex = selectedIndex;

                // Tells listeners the start value. SetControlState skips revalidation for
                // IsLoading, so no error shows just because the control loaded.
                FireEvent(BehaviorChangeType.IsLoading);

                if (_comboBoxTemplate != null)
                {
                    _comboBoxTemplate.OnlyValuesInList = OnlyValuesInList;

                    _comboBoxTemplate.SelectionChanged += (x, d) =>
                    {
                        // Invalid selections stop here after ValidateSelection has shown the
                        // error, so listeners only receive values that pass.
                        if (_isLoaded && ValidateSelection())
                        {
                            //process Behaviour
                            FireEvent();
                        }
                    };

                    _isLoaded = true;
                }
            };
        }

        /// <summary>
        /// Called after the ComboBox has finished initialisation and BEHAVIORS are processed to reselect item from first combobox.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        public void RefreshCombo(int selectedIndex)
        {
            OnPropertyChanged(nameof(RefreshCombo));
            // Shifts the index down by one: 3 selects index 2, while 1, 0 or a negative number
            // select index 0.
            this.SelectedIndex = selectedIndex > 0 ? selectedIndex - 1 : 0;
        }

        /// <summary>
        /// In a non-editable box this returns the SelectedValue string or an empty string. In an
        /// editable box with nothing selected it returns the typed Text, e.g. "abc". A
        /// SelectedValue that is not a string gives an empty string.
        /// </summary>
        internal string GetValue()
        {
            var selectedValue = SelectedValue as string;
            string result = selectedValue ?? string.Empty;

            if (!IsEditable)
            {
                return result;
            }

            return SelectedValue == null ? Text : result;
        }

        public bool OnlyValuesInList
        {
            get => (bool)GetValue(OnlyValuesInListProperty);
            set => SetValue(OnlyValuesInListProperty, value);
        }

        public string ErrorText
        {
            get => (string) GetValue(ErrorTextProperty);

            set => SetValue(ErrorTextProperty, value);
        }

        public bool IsFirstItemSelectionBlocked
        {
            get => (bool) GetValue(IsFirstItemSelectionBlockedProperty);
            set => SetValue(IsFirstItemSelectionBlockedProperty, value);
        }

        public string VariableName { get; set; }
        public EnumFieldType FieldType => EnumFieldType.ComboBox;
        public Guid LastEventId => Guid.Empty;
        public List<IControlBehaviorChanged> LinkedControls { get; set; }

        /// <summary>
        /// "Key" or "Value" (case-sensitive) picks the item field that GetValue(EnumFieldProperty)
        /// returns; any other text, null included, picks KeyValue.
        /// </summary>
        public string ReturnValue { get; set; }

        public string DisplayValue
        {
            get;
            set;
        }

        /// <summary>
        /// Fails only when IsFirstItemSelectionBlocked is true and the box shows the first item's
        /// text, or, for text edits, is empty; a null first text never matches. Both branches reset
        /// the border, heights and HasBottomErrors and raise ValidationStatusChanged, so each call
        /// replaces the previous error state.
        /// </summary>
        public bool ValidateSelection(bool textChanged = false)
        {
            // I tried to make the Text validation withoul _firstTextChanged but the combobox Text is not always selectedItem display
            bool isValid = _firstElementText?.Equals(Text) != true;

            // Typed text is also checked for emptiness: with first text "Choose" and Text "", the
            // first test passes but this one fails.
            if (textChanged)
            {
                isValid = isValid && !string.IsNullOrEmpty(Text);
            }

            if (IsFirstItemSelectionBlocked && !isValid)
            {
                ErrorBorderVisibility = Visibility.Visible;

                if (string.IsNullOrWhiteSpace(ErrorText))
                {
                    ErrorText = "Selection required!";
                }

                this.Height = double.NaN; // this will activate the error text to be visible
                if (_comboBoxTemplate != null)
                {
                    // The inner box keeps its recorded height while the outer control grows to fit
                    // the error text.
                    _comboBoxTemplate.Height = _initialHeight;
                }
                HasBottomErrors = true;

                ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs()
                {
                    Uid = this.Uid,
                    IsValid = false,
                    ValidationErrors = new List<string>() {ErrorText}
                });

                return false;
            }

            ErrorBorderVisibility = Visibility.Collapsed;
            this.Height = _initialHeight; // this will deactivate the error text to not be visible
            if (_comboBoxTemplate != null)
            {
                _comboBoxTemplate.Height = _initialHeight;
            }
            HasBottomErrors = false;

            ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs()
            {
                Uid = this.Uid,
                IsValid = true
            });


            return true;

        }

        /// <summary>
        /// Editable boxes validate on each text change after the first; non-editable ones rely on
        /// the selection handler.
        /// </summary>
        private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsEditable && _firstTextChanged)
            {
                ValidateSelection(true);
            }

            _firstTextChanged = true;
        }

        #region Iwindows PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public event EventHandler<SmartButtons.Models.Rules.ValidationStatusChangedEventArgs> ValidationStatusChanged;
        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;

        /// <summary>
        /// Hidden, collapsed or disabled controls are not checked, so they keep whatever error
        /// state they had.
        /// </summary>
        public void ValidateNow()
        {
            if (Visibility == Visibility.Visible && IsEnabled)
            {
                ValidateSelection();
            }
        }

        /// <summary>
        /// Marking the request handled stops it from bubbling, so an enclosing ScrollViewer does
        /// not scroll to this control.
        /// </summary>
        private void ComboBoxWithComment_OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        #region Implements Smartmaster IControlBehaviour Interface

        /// <summary>
        /// Acts only on FieldBehaviourAction arguments and applies them through DynamicFieldsHelper
        /// first. Disable and Hide clear the error and report valid, but only once the inner box
        /// exists and something listens to ValidationStatusChanged.
        /// </summary>
        public void SetControlState(object args, BehaviorChangeType behaviorChangeType)
        {
            if (args is FieldBehaviourAction)
            {
                Classes.DynamicFieldsHelper.SetControlState(this, args);
                FieldBehaviourAction action;
                Enum.TryParse(args.ToString(), out action);

                if (_firstElementText == null)
                {
                    return;
                }

                if (action == FieldBehaviourAction.Disable || action == FieldBehaviourAction.Hide)
                {
                    if (_comboBoxTemplate != null && ValidationStatusChanged != null)
                    {
                        ErrorBorderVisibility = Visibility.Collapsed;
                        Height = _initialHeight; // this will deactivate the error text to not be visible
                        _comboBoxTemplate.Height = _initialHeight;
                        HasBottomErrors = false;

                        ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs()
                        {
                            Uid = Uid,
                            IsValid = true
                        });
                    }                    
                }
                else if (behaviorChangeType != BehaviorChangeType.IsLoading)
                {
                    // to avoid annoying red Border on ForecastControl, ComboBoxes inside
                    ValidateNow();
                }
            }
        }

        /// <summary>
        /// Returns an empty string when nothing is selected or the selection is not a
        /// ComboBoxElements. For every property other than Comment the result follows ReturnValue,
        /// e.g. "key" in lower case falls through to KeyValue.
        /// </summary>
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            if (SelectedItem is ComboBoxElements item)
            {
                switch (fieldProperty)
                {
                    case EnumFieldProperty.Comment:
                        return item.ItemCommentTextBlock;
                    default:
                        if (ReturnValue == "Key")
                        {
                            return item.Key;
                        }
                        else if (ReturnValue == "Value")
                        {
                            return item.Value;
                        }
                        return item.KeyValue;
                }
            }

            return string.Empty;
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Controls with no VariableName never raise ControlStateChanged. The data sent is the
        /// Element value chosen by ReturnValue.
        /// </summary>
        private void FireEvent(BehaviorChangeType behaviorChangeType = BehaviorChangeType.ControlStateChanged)
        {
            if (string.IsNullOrEmpty(VariableName))
            {
                return;
            }

             OnControlStateChanged(new BehaviourChangeArgs()
            {
                BehaviourChangeType = behaviorChangeType,
                ControlData = GetValue(EnumFieldProperty.Element),
                ControlType = FieldType,
                ControlId = VariableName
            });
        }
       #endregion

        public KeyValuePair<string, string> InputVariable { get; set; }
        /// <summary>
        /// True when InputVariable differs from the default pair, whose key and value are both
        /// null; an empty key still counts as set.
        /// </summary>
        public bool HasInputVariable
        {
            get
            {
                var input = InputVariable;
                return !input.Equals(default(KeyValuePair<string, string>));
            }
        }
    }

    /// <summary>
    /// Combobox element custom definition
    /// </summary>
    public class ComboBoxElements
    {
        public ComboBoxElements()
        { }
        /// <summary>
        /// Uses the one value for display text, Key, Value and KeyValue; the parameterless
        /// constructor leaves these null and IsCbItem false.
        /// </summary>
        public ComboBoxElements(string value, string comment)
        {
            ItemTextBlock = value;
            ItemCommentTextBlock = comment;
            Key = value;
            KeyValue = value;
            Value = value;
            IsCbItem = true;
        }
        #region Properties
        /// <summary>
        /// Gets or sets the item comment text block.
        /// </summary>
        /// <value>
        /// The item comment text block.
        /// </value>
        public String ItemCommentTextBlock { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the key value.
        /// </summary>
        /// <value>
        /// The key value.
        /// </value>
        public string KeyValue { get; set; }

        /// <summary>
        /// Gets or sets the text of the item.
        /// </summary>
        /// <value>
        /// The text of the item.
        /// </value>
        public string ItemTextBlock { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is cb item.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cb item; otherwise, <c>false</c>.
        /// </value>
        public bool IsCbItem { get; set; }

        #endregion

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///   <c>ItemTextBlock</c> property.
        /// </returns>
        public override string ToString()
        {
            return ItemTextBlock;
        }
    }
}
