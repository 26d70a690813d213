/*
 * A WPF Button that joins the dynamic-field scheme through IControlBehaviorChanged, with its field
 * type fixed to Button. A click hands the dictionary kept in Tag to OnButtonClicked, and state
 * changes from outside go through DynamicFieldsHelper.
 */
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for MyButton.xaml
    /// </summary>
    public partial class MyButton : Button, IControlBehaviorChanged
    {
        public MyButton()
        {
            InitializeComponent();
            // Subscribed here so each instance forwards its clicks to OnButtonClicked.
            this.Click += Button_Click;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The as-cast hands null to the callback when Tag holds anything other than a
            // Dictionary<string, string>.
            OnButtonClicked?.Invoke(this.Tag as Dictionary<string, string>);
        }

        public Action<Dictionary<string, string>> OnButtonClicked { get; set; }

        public string VariableName { get; set; }

        public EnumFieldType FieldType => EnumFieldType.Button;

        public List<IControlBehaviorChanged> LinkedControls { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string GetValue(EnumFieldProperty fieldProperty)
        {
            throw new NotImplementedException();
        }

        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;
        public void SetControlState(dynamic args, BehaviorChangeType behaviorChangeType)
        {
            // Because args is dynamic, the helper overload is bound at run time from the type args
            // actually has.
            DynamicFieldsHelper.SetControlState(this, args);
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }

        public KeyValuePair<string, string> InputVariable { get; set; }
        /// <summary>
        /// True when InputVariable is not the default pair of null key and null value, so a pair
        /// with key "x" and a null value counts as set.
        /// </summary>
        public bool HasInputVariable => !InputVariable.Equals(default(KeyValuePair<string, string>));
    }
}
