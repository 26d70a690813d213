using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Utils.Constants;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    public abstract class ControlViewModelBase : ViewModelBase
    {
        #region Public Fields

        protected string uniqueName;
        #endregion

        #region Private Fields

        private bool hasError;

        private int columnOrder;
        #endregion

        #region Properties

        public Enterprise.Model.Control control;

        protected eControlType controlType;

        protected string description;

        protected bool isMandatory;

        protected string groupName;

        private string mandatoryWhen;

        protected int rowOrder;

        protected eTextboxType textBoxType;

        protected string toolTip;

        protected string value;

        protected Visibility visibility;

        /// <summary>
        /// Gets or sets the type of the text box.
        /// </summary>
        public eTextboxType TextBoxType
        {
            get => textBoxType;
            set
            {
                textBoxType = value;
                OnPropertyChanged(nameof(TextBoxType));
            }
        }

        /// <summary>
        /// Gets or sets the name of the unique.
        /// </summary>
        public string UniqueName
        {
            get => uniqueName;
            set => uniqueName = value;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // Description and the other setters below raise a change notice on every set, even
                // when the value is unchanged.
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private bool isReadOnly;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        /// <summary>
        /// Value of the control without the filters that the control could have
        /// </summary>
        public virtual string NoFormatAppliedValue => value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public virtual string Value
        {
            get => value;
            set
            {
                // The notice is raised only on a real change; setting the same string again is
                // silent.
                if (this.value != value)
                {
                    this.value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        public string ToolTip
        {
            get => toolTip;
            set
            {
                toolTip = value;
                OnPropertyChanged(nameof(ToolTip));
            }
        }

        /// <summary>
        /// Gets or sets the type of the control.
        /// </summary>
        public eControlType ControlType
        {
            get => controlType;
            set
            {
                controlType = value;
                OnPropertyChanged(nameof(ControlType));
            }
        }

        /// <summary>
        /// Gets or sets the row order.
        /// </summary>
        public int RowOrder
        {
            get => rowOrder;
            set
            {
                rowOrder = value;
                OnPropertyChanged(nameof(RowOrder));
            }
        }

        /// <summary>
        /// Gets or sets the column order.
        /// </summary>
        public int ColumnOrder
        {
            get => columnOrder;

            set
            {
                columnOrder = value;
                OnPropertyChanged(nameof(ColumnOrder));
            }
        }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        public Visibility Visibility
        {
            get => visibility;
            set
            {
                visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        /// <summary>
        /// Gets or sets the mandatory when.
        /// </summary>
        public string MandatoryWhen
        {
            get => mandatoryWhen;
            set
            {
                mandatoryWhen = value;
                OnPropertyChanged(nameof(MandatoryWhen));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mandatory.
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                return isMandatory;
            }
            set
            {
                isMandatory = value;
                OnPropertyChanged(nameof(IsMandatory));
            }
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        public string GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                groupName = value;
                OnPropertyChanged(nameof(GroupName));
            }
        }

        /// <summary>
        /// Gets or sets the has error.
        /// </summary>
        public bool HasError
        {
            get
            {
                return hasError;
            }
            set
            {
                hasError = value;
                OnPropertyChanged(nameof(HasError));
            }
        }

        private int tabIndex;
        /// <summary>
        /// Gets or sets the tab index.
        /// </summary>
        public int TabIndex
        {
            get => tabIndex;
            set
            {
                tabIndex = value;
                OnPropertyChanged(nameof(TabIndex));
            }
        }

        #endregion

        #region Protected Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlViewModelBase"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        protected ControlViewModelBase(Enterprise.Model.Control control)
        {
            this.control = control;
            uniqueName = control.UniqueName;
            // The field is written directly, so building the model raises no change notice and
            // runs no validation; the initial value is the configured default.
            value = this.control.DefaultValue;
            controlType = control.Type;
            rowOrder = control.RowOrder;
            columnOrder = this.control.ColumnOrder;
            toolTip = control.Tooltip;
            // Starts empty; derived classes such as the radio group set it afterwards.
            groupName = string.Empty;
            visibility = control.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            mandatoryWhen = control.MandatoryWhen;
            // Always starts false whatever the control says; MandatoryWhen is only stored here, so
            // callers must set IsMandatory themselves.
            isMandatory = false;

            // With no configured textbox type the field keeps its enum default.
            if (control.TextboxType.HasValue)
            {
                textBoxType = control.TextboxType.Value;
            }

            // Read-only status follows only from the textbox type, so other control types always
            // start editable.
            isReadOnly = TextBoxType == eTextboxType.ReadOnlyTextbox;
        }

        #endregion



        #region Methods

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>ValidationResult</returns>
        public abstract ValidationResult Validate();

        /// <summary>
        /// Determines whether [is numeric only value] [the specified control].
        /// </summary>
        /// <param name="text">The control.</param>
        /// <returns>true if it is, false otherwise</returns>
        public bool IsNumericOnlyValue(string text)
        {
            // Digits and whitespace only, so "12 34" passes. A null text makes Regex throw;
            // callers check for empty first.
            if (Regex.IsMatch(text, @"^([0-9]|\s)+$", RegexOptions.IgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is alphabetic only value] [the specified text].
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        ///   <c>true</c> if [is alphabetic only value] [the specified text]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAlphabeticOnlyValue(string text)
        {
            // Latin letters plus the listed Spanish accented letters and whitespace; digits and
            // punctuation fail.
            if (Regex.IsMatch(text, @"^([a-zA-ZáéíñóúüÁÉÍÑÓÚÜ]|\s)+$", RegexOptions.IgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is alphabetic and numeric value] [the specified text].
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        ///   <c>true</c> if [is alphabetic and numeric value] [the specified text]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAlphabeticAndNumericValue(string text)
        {
            // Like the alphabetic check but also allows digits; hyphens and dots still fail.
            if (Regex.IsMatch(text, @"^([a-zA-Z0-9áéíñóúüÁÉÍÑÓÚÜ]|\s)+$", RegexOptions.IgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is email value] [the specified text].
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        ///   <c>true</c> if [is email value] [the specified text]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEmailValue(string text)
        {
            // Uses the shared e-mail pattern so every control checks addresses the same way.
            return Constants.EmailValidationRegex.IsMatch(text) ? true : false;
        }

        #endregion
    }
}
