/*
 * A Telerik GroupBox that joins the dynamic-field scheme through IControlBehaviorChanged, with
 * field type GroupBox. State changes from outside are applied through DynamicFieldsHelper, and the
 * box carries a list of linked controls.
 */
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for MyGroupBox.xaml
    /// </summary>
    public partial class MyGroupBox : GroupBox, IControlBehaviorChanged
    {
        public MyGroupBox()
        {
            InitializeComponent();
        }
        public string VariableName { get; set; }
        public EnumFieldType FieldType => EnumFieldType.GroupBox;
        /// <summary>
        /// Starts as an empty list, so callers can add linked controls without a null check.
        /// </summary>
        public List<IControlBehaviorChanged> LinkedControls { get; set; } = new List<IControlBehaviorChanged>();
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            throw new NotImplementedException();
        }
        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;
        public void SetControlState(dynamic args, BehaviorChangeType behaviorChangeType)
        {
            // Bound at run time because args is dynamic; only args is passed on, not the change
            // type.
            DynamicFieldsHelper.SetControlState(this, args);
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }
    }
}
