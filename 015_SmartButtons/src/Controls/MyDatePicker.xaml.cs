/*
 * A WPF DatePicker that joins the dynamic-field scheme through IControlBehaviorChanged. It reports
 * its selected date as a tick count and applies outside state through DynamicFieldsHelper. Its
 * load and date-change handlers raise ControlStateChanged, tagged with its VariableName as the
 * control id.
 */
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SmartButtons.Classes;
using SmartButtons.Interfaces;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for MyDatePicker.xaml
    /// </summary>
    public partial class MyDatePicker : DatePicker, IControlBehaviorChanged
    {
        public MyDatePicker()
        {
            InitializeComponent();
        }

        public string VariableName { get; set; }
        public EnumFieldType FieldType => EnumFieldType.DatePicker;

        public List<IControlBehaviorChanged> LinkedControls
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        public event EventHandler<BehaviourChangeArgs> ControlStateChanged;
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            // Only Value gets an answer: the selected date as a DateTime tick count in decimal, or
            // null when no date is picked. For example, one day after DateTime.MinValue gives
            // "864000000000". Every other property yields an empty string.
            switch (fieldProperty)
            {
                case EnumFieldProperty.Value:
                    return SelectedDate?.Ticks.ToString() ?? null;
                default:
                    return string.Empty;
            }
        }

        public void SetControlState(dynamic args, BehaviorChangeType behaviorChangeType)
        {
            // args is dynamic, so the helper overload is bound at run time.
            DynamicFieldsHelper.SetControlState(this, args);
        }

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }

        private void FireEvent(BehaviorChangeType behaviorChangeType)
        {
            // Without a VariableName there is no ControlId to report, so nothing is raised.
            if (string.IsNullOrEmpty(VariableName))
                return;
            OnControlStateChanged(new BehaviourChangeArgs()
            {
                BehaviourChangeType = behaviorChangeType,
                ControlType = FieldType,
                ControlId = VariableName
            });
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            FireEvent(BehaviorChangeType.ControlStateChanged);
        }

        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading is reported as IsLoading, kept apart from a date change, which is reported
            // as ControlStateChanged.
            FireEvent(BehaviorChangeType.IsLoading);
        }
    }
}
