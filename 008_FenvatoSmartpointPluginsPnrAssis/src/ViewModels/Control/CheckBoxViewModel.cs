using System.Windows.Controls;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    /// <summary>
    /// The check box view model.
    /// </summary>
    public class CheckBoxViewModel : ControlViewModelBase
    {
        /// <summary>
        /// The private backing field for the alternate check box value command.
        /// </summary>
        private RelayCommand alternateCheckBoxValueCommand;

        /// <summary>
        /// The private backing field for the has checked.
        /// </summary>
        private bool ischecked;

        /// <summary>
        /// The private backing field for the label.
        /// </summary>
        private string label;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxViewModel"/> class.
        /// </summary>
        /// <param name="control">
        /// The control.
        /// </param>
        public CheckBoxViewModel(Enterprise.Model.Control control)
            : base(control)
        {
            // DefaultValue must parse as a bool to preset the state; otherwise the box starts
            // unchecked with no value.
            bool checkboxIsChecked = false;
            if (bool.TryParse(this.control.DefaultValue, out checkboxIsChecked))
            {
                this.ischecked = checkboxIsChecked;

                if (checkboxIsChecked == true)
                {
                    this.value = this.control.CheckedValueCommand;
                }
                else
                {
                    this.value = this.control.UncheckedValueCommand;
                }

            }

            this.label = this.control.Watermark;
        }

        /// <summary>
        /// Gets or sets a value indicating whether has checked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.ischecked;
            }

            set
            {
                // Each state maps to a configured value: checked writes CheckedValueCommand,
                // unchecked writes UncheckedValueCommand.
                this.ischecked = value;
                if (value == true)
                {
                    this.Value = this.control.CheckedValueCommand;
                }
                else
                {
                    this.Value = this.control.UncheckedValueCommand;
                }

                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }
        }

        public override ValidationResult Validate()
        {
            // A mandatory box is valid only while checked; once valid, the tooltip returns to the
            // control's own tooltip.
            if (IsMandatory && !IsChecked)
            {
                ToolTip = Resources.RegExValidator_Wrong_value_format;
                HasError = true;
            }
            else
            {
                HasError = false;
                ToolTip = control.Tooltip;
            }

            return new ValidationResult(!HasError, HasError ? ToolTip : string.Empty);
        }
    }
}
