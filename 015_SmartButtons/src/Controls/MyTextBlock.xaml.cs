/*
 * Text block used in dynamic windows. It takes part in the control-behaviour contract only as a
 * receiver. Incoming state is applied through DynamicFieldsHelper, GetValue yields nothing, and
 * the shown code never raises ControlStateChanged. It also exposes a bindable TextWrapping and a
 * notifying VerticalAlignmentTextBlock for its XAML to use.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for MyTextBlock.xaml
    /// </summary>
    public partial class MyTextBlock : IControlBehaviorChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered as a dependency property so that styles and bindings can set it. It defaults
        /// to NoWrap, so long text stays on one line unless wrapping is asked for.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(MyTextBlock), new PropertyMetadata(TextWrapping.NoWrap));

        #region Events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property when no argument is given.
        /// The setter below passes its name explicitly, which has the same effect.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties

        public bool CreatedByMigrationToGuiDesigner { get; set; }
        #endregion
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Starts at Center. The setter raises PropertyChanged so that XAML bound to this value
        /// updates.
        /// </summary>
        private VerticalAlignment _verticalAlignmentTextBlock = VerticalAlignment.Center;

        public VerticalAlignment VerticalAlignmentTextBlock
        {
            get { return _verticalAlignmentTextBlock; }
            set
            {
                _verticalAlignmentTextBlock = value;
                OnPropertyChanged("VerticalAlignmentTextBlock");
            }
        }
        #region IControlBehaviour

        public string VariableName { get; set; }
        public EnumFieldType FieldType { get { return EnumFieldType.TextBlock; } }
        public List<IControlBehaviorChanged> LinkedControls { get; set; }       
        /// <summary>
        /// behaviorChangeType is ignored here as well. The helper alone decides what args does to
        /// the text block.
        /// </summary>
        public void SetControlState(object args, BehaviorChangeType behaviorChangeType)
        {
            DynamicFieldsHelper.SetControlState(this, args);
        }
        public string GetValue(EnumFieldProperty fieldProperty)
        {
            // Always null, because a text block has no input value to report whatever
            // fieldProperty is asked for.
            return null;
        }
        public event System.EventHandler<BehaviourChangeArgs> ControlStateChanged;

        protected virtual void OnControlStateChanged(BehaviourChangeArgs e)
        {
            ControlStateChanged?.Invoke(this, e);
        }

        public KeyValuePair<string, string> InputVariable { get; set; }
        /// <summary>
        /// True once InputVariable holds any pair other than the default of a null key and a null
        /// value.
        /// </summary>
        public bool HasInputVariable => !InputVariable.Equals(default(KeyValuePair<string, string>));

        #endregion

        public MyTextBlock()
        {
            InitializeComponent();
        }
    }
}
