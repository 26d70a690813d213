/*
 * A WPF Image that joins the dynamic-field scheme through IControlBehaviorChanged, with field type
 * Image. State changes from outside are applied through DynamicFieldsHelper, and subscribers can
 * listen on ControlStateChanged.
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
    /// Interaction logic for MyImage.xaml
    /// </summary>
    public partial class MyImage : Image, IControlBehaviorChanged
    {
        public MyImage()
        {
            InitializeComponent();
        }

        public string VariableName { get; set; }
        public EnumFieldType FieldType => EnumFieldType.Image;

        public List<IControlBehaviorChanged> LinkedControls { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            throw new NotImplementedException();
        }

        public void SetControlState(dynamic args, BehaviorChangeType behaviorChangeType)
        {
            // The helper overload is chosen at run time from the type args actually has;
            // behaviorChangeType is not used here.
            DynamicFieldsHelper.SetControlState(this, args);
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            // Protected virtual, so a subclass can hook into or replace how ControlStateChanged is
            // raised.
            ControlStateChanged?.Invoke(this, e);
        }
    }
}
