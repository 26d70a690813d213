/*
 * Shows a field's behaviour status next to a button that opens behaviour setup for that field
 * through DesignerModel. The button caption and help text are refreshed when the control loads and
 * after each click. The refresh is based on whether the model reports behaviours for VariableName
 * and FieldType.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using syMODELS = SmartButtons.Models;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for FieldBehaviorControl.xaml
    /// </summary>
    public partial class FieldBehaviorControl : UserControl
    {
        public static readonly DependencyProperty VariableNameProperty =
            DependencyProperty.Register(
                "VariableName",
                typeof(string),
                typeof(FieldBehaviorControl),
                new PropertyMetadata(default(string)));

        /// <summary>
        /// NaN is WPF's value for an automatic width.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register(
                "LabelWidth",
                typeof(double),
                typeof(FieldBehaviorControl),
                new PropertyMetadata(double.NaN));

        public FieldBehaviorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DesignerModel and FieldType are plain properties, not dependency properties, so they are
        /// set from code rather than bound as targets.
        /// </summary>
        public syMODELS.GuiDesignerModel DesignerModel { get; set; }

        public string VariableName
        {
            get => GetValue(VariableNameProperty)?.ToString();
            set => SetValue(VariableNameProperty, value);
        }
        
        public syMODELS.DynamicWindow.EnumFieldType FieldType { get; set; }

        public double LabelWidth
        {
            get => (double)GetValue(LabelWidthProperty);
            set => SetValue(LabelWidthProperty, value);
        }

        private void ButtonConfigure_OnClick(object sender, RoutedEventArgs e)
        {
            // The model receives the field as a dictionary keyed "Variable" and "FieldType".
            // DesignerModel must be set before a click.
            var obj = new Dictionary<string, object> {{"Variable", VariableName}, {"FieldType", FieldType}};
            DesignerModel.ShowFieldsBehaviourAction(obj);
            ShowOrHideBehaviourControlMessage();
        }

        private void FieldBehaviorControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            ShowOrHideBehaviourControlMessage();
        }

        private void ShowOrHideBehaviourControlMessage()
        {
            // A null DesignerModel counts as having no behaviours, which shows "Configure" with
            // the help text collapsed.
            if (DesignerModel?.HasFieldBehaviours(VariableName, FieldType) ?? false)
            {
                TextHelpText.Visibility = Visibility.Visible;
                ButtonConfigure.Content = "Update";
            }
            else
            {
                TextHelpText.Visibility = Visibility.Collapsed;
                ButtonConfigure.Content = "Configure";
            }
        }
    }
}
