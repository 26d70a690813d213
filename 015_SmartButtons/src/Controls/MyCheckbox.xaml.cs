/*
 * Check box that takes part in linked dynamic-window fields. It reports its state as the text of
 * IsChecked. When it loads and when it is checked, it raises ControlStateChanged so that other
 * controls can react. State coming from other controls is applied through DynamicFieldsHelper.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for MyCheckbox.xaml
    /// </summary>
    public partial class MyCheckbox : IControlBehaviorChanged
    {
        #region Constructors
        public MyCheckbox()
        {
            InitializeComponent();
        }

        #endregion

        #region IControlBehaviour

        public string VariableName { get; set; }
        public EnumFieldType FieldType { get { return EnumFieldType.CheckBox; } }
        public List<IControlBehaviorChanged> LinkedControls { get; set; }
        public event System.EventHandler<BehaviourChangeArgs> ControlStateChanged;
        /// <summary>
        /// fieldProperty is ignored. The result is "True" or "False", or an empty string if
        /// IsChecked has no value.
        /// </summary>
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            return IsChecked.ToString();            
        }

        /// <summary>
        /// behaviorChangeType is ignored. The helper decides how args changes this control.
        /// </summary>
        public void SetControlState(object args, BehaviorChangeType behaviorChangeType)
        {
            DynamicFieldsHelper.SetControlState(this, args);
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            FireEvent(BehaviorChangeType.ControlStateChanged);
        }

        private void FireEvent(BehaviorChangeType behaviorChangeType)
        {
            // Without a VariableName there is no ControlId for listeners to match, so no event is
            // raised.
            if (string.IsNullOrEmpty(VariableName))return;
            OnControlStateChanged(new BehaviourChangeArgs
            {
                BehaviourChangeType = behaviorChangeType,
                ControlData = IsChecked.ToString(),
                ControlType = FieldType,
                ControlId = VariableName,
            });
        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Fires once on load with IsLoading, so that listeners can take the initial state
            // before any user change.
            FireEvent(BehaviorChangeType.IsLoading);
        }

        public KeyValuePair<string, string> InputVariableLabel { get; set; }
        /// <summary>
        /// True once the pair differs from the default of a null key and a null value.
        /// </summary>
        public bool HasInputVariableLabel => !InputVariableLabel.Equals(default(KeyValuePair<string, string>));

        public KeyValuePair<string, bool> InputVariableCheck { get; set; }

        /// <summary>
        /// The default here is a null key with false, so a pair set to exactly those values still
        /// counts as unset.
        /// </summary>
        public bool HasInputVariableCheck => !InputVariableCheck.Equals(default(KeyValuePair<string, bool>));

        #endregion
    }
}
