/*
 * A user control that lists checkable entries from ItemsSource and acts as a dynamic form field.
 * It raises ValidationStatusChanged with the result of a required-selection check, and
 * ControlStateChanged with the current selection. SetControlState passes behaviour actions to
 * DynamicFieldsHelper. It then clears the error for disabled or hidden fields, or revalidates in
 * other cases. ValidateNow ends by firing a state change, so a visible validation also announces
 * the selection. GetValue and the events share one form of the selection: the UserDefinedKey
 * values of checked entries, joined with semicolons.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using SmartButtons.Models.Rules;
using SmartButtons.ViewModels;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for CheckListB.xaml
    /// </summary>
    public partial class CheckListB : UserControl, INotifyPropertyChanged, INotifyValidationChanged, IControlBehaviorChanged
    {
        #region Declarations

        private ObservableCollection<CheckListBoxVm> _itemsSource = new ObservableCollection<CheckListBoxVm>();
        private bool _hasBottomErrors;
        private bool _isValid = true;
        private int _maxGridHeight = 180;
        /// <summary>
        /// Height given to each check entry; NumberOfDisplayItems multiplies it to size the grid.
        /// </summary>
        private int _checkItemHeight = 20;
        private int _numberOfDisplayItems;

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ValidationStatusChangedEventArgs> ValidationStatusChanged;
        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Getter And Setters

        public int MaxGridHeight
        {
            get => _maxGridHeight;
            set
            {
                _maxGridHeight = value;
                OnPropertyChanged("MaxGridHeight");
            }
        }

        /// <summary>
        /// Example: setting 4 gives MaxGridHeight 80 and MainGrid.Height 80. While unset, the
        /// getter reports 5, but MaxGridHeight stays at 180 and the grid is not resized.
        /// </summary>
        public int NumberOfDisplayItems
        {
            get => _numberOfDisplayItems == 0 ? 5 : _numberOfDisplayItems;
            set
            {
                // Zero or negative counts are ignored, and the previous count and height are kept.
                if (value <= 0)
                {
                    return;
                }

                _numberOfDisplayItems = value;
                MaxGridHeight = value * _checkItemHeight;
                // MainGrid is a named element of the markup, so this setter works only after
                // InitializeComponent.
                MainGrid.Height = _maxGridHeight;
            }
        }
        public string ValidationErrorMessage => "Selection is required";

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                HasBottomErrors = !_isValid;
                OnPropertyChanged("IsValid");
            }
        }

        public ObservableCollection<CheckListBoxVm> ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;

                OnPropertyChanged("ItemsSource");
            }
        }
        public bool IsCustomView { get; set; }
        /// <summary>
        /// In a custom view the bottom error area never shows, and the setter stores false. An
        /// error set while IsCustomView is true therefore stays hidden after it is cleared, until
        /// IsValid is assigned again.
        /// </summary>
        public bool HasBottomErrors
        {
            get => !IsCustomView && _hasBottomErrors;
            set
            {
                _hasBottomErrors = !IsCustomView && value;
                OnPropertyChanged("HasBottomErrors");
            }
        }
        public string VariableName { get; set; }

        public EnumFieldType FieldType => EnumFieldType.CheckListBox;

        public List<IControlBehaviorChanged> LinkedControls
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        /// <summary>
        /// Keys of checked entries, in list order; an empty array when none is checked.
        /// </summary>
        public string[] GetSelectedItems()
        {
            return ItemsSource.Where(a => a.IsSelected).Select(a => a.UserDefinedKey).ToArray();
        }

        #endregion



        public CheckListB()
        {
            DataContext = this;
            InitializeComponent();
        }
        /// <summary>
        /// VariableName is the ControlId of the event, so controls without one never raise
        /// ControlStateChanged.
        /// </summary>
        private void FireEvent(BehaviorChangeType behaviorChangeType)
        {
            if (string.IsNullOrEmpty(VariableName))
            {
                return;
            }
            OnControlStateChanged(new BehaviourChangeArgs() { BehaviourChangeType = behaviorChangeType, ControlData = string.Join(";", GetSelectedItems()), ControlType = FieldType, ControlId = VariableName });
        }


        public void ValidateNow()
        {
            // A hidden or disabled list counts as valid. The status event goes out only if it was
            // invalid, and no state change is fired.
            if (Visibility != Visibility.Visible || !IsEnabled)
            {
                if (!IsValid)
                {
                    IsValid = true;
                    ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs() { Uid = this.Uid, IsValid = true });
                }

                return;
            }

            // The mandatory flag is read from the first entry only. An empty ItemsSource gives
            // null, which leads to the valid branch.
            var isManadatory = ItemsSource.FirstOrDefault()?.IsMandatory;
            // True when the first entry is mandatory and no entry is checked.
            if (isManadatory != null && (bool)isManadatory && (!GetSelectedItems()?.Any() ?? false))
            {
                IsValid = false;
                ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs() { Uid = this.Uid, IsValid = false, ValidationErrors = new List<string>() { ValidationErrorMessage } });
            }
            else
            {
                IsValid = true;
                ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs() { Uid = this.Uid, IsValid = true });
            }

            // Runs after either branch, so listeners get the current selection with every visible
            // validation.
            FireEvent(BehaviorChangeType.ControlStateChanged);
        }

        private void CheckListBoxControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Announces the initial selection, tagged as IsLoading.
            FireEvent(BehaviorChangeType.IsLoading);
        }

        public void SetControlState(object args, BehaviorChangeType behaviorChangeType)
        {
            // The helper is called before the type check, so it also receives arguments that are
            // not a FieldBehaviourAction.
            DynamicFieldsHelper.SetControlState(this, args);
            
            if (!(args is FieldBehaviourAction))
            {
                return;
            }
            // args is already known to be a FieldBehaviourAction, so parsing its name yields the
            // same value.
            Enum.TryParse(args.ToString(), out FieldBehaviourAction fieldBehaviourAction);
            if (fieldBehaviourAction == FieldBehaviourAction.Disable || fieldBehaviourAction == FieldBehaviourAction.Hide)
            {
                // do not validate hidden elements 
                if (!IsValid)
                {
                    IsValid = true;
                    ValidationStatusChanged?.Invoke(this, new ValidationStatusChangedEventArgs() { Uid = this.Uid, IsValid = true });
                }
            }
            else if (behaviorChangeType != BehaviorChangeType.IsLoading)
            {
                ValidateNow();
            }
        }

        /// <summary>
        /// fieldProperty is not used; the result is always the joined selected keys.
        /// </summary>
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            return string.Join(";", GetSelectedItems());
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            EventHandler<BehaviourChangeArgs> handler = ControlStateChanged;
            handler?.Invoke(this, e);
        }

        public KeyValuePair<string, string> InputVariable { get; set; }
        /// <summary>
        /// True when InputVariable differs from the default pair, whose key and value are both
        /// null.
        /// </summary>
        public bool HasInputVariable => !InputVariable.Equals(new KeyValuePair<string, string>());
    }
}
