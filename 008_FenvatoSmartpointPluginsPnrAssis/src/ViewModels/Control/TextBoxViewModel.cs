/*
 * Holds a textbox's settings read from its control definition, keeps its value in uppercase and
 * re-checks it on every assignment. Validate applies, in order, the control's regular expression,
 * the mandatory rule, then the first failing check among length and value type, and reports
 * failure through HasError and ToolTip. When nothing fails, ToolTip returns to the definition's
 * own tooltip, so an error message never outlives the error.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Utils.Constants;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    public class TextBoxViewModel : ControlViewModelBase
    {
        #region Private Fields

        private bool isMaskedText;

        private string mask;

        /// <summary>
        /// In Validate, a maximum of zero or below counts as no upper limit.
        /// </summary>
        private int? maximumCharacters;

        private int? minimumCharacters;

        private string regularExpression;

        private string valueType;

        private string waterMark;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the maximum characters.
        /// </summary>
        public int? MaximumCharacters
        {
            get => maximumCharacters;
            set
            {
                maximumCharacters = value;
                OnPropertyChanged(nameof(MaximumCharacters));
            }
        }

        /// <summary>
        /// Gets or sets the water mark.
        /// </summary>
        public string WaterMark
        {
            // Read back uppercased whatever was stored, including the raw text the constructor
            // assigns; the setter needs a non-null value because it calls ToUpper.
            get => waterMark?.ToUpperInvariant();
            set
            {
                waterMark = value.ToUpper();
                OnPropertyChanged(nameof(WaterMark));
            }
        }

        /// <summary>
        /// Gets or sets the minimum characters.
        /// </summary>
        public int? MinimumCharacters
        {
            get => minimumCharacters;
            set
            {
                minimumCharacters = value;
                OnPropertyChanged(nameof(MinimumCharacters));
            }
        }

        /// <summary>
        /// Gets or sets the regular expression.
        /// </summary>
        public string RegularExpression
        {
            get => regularExpression;
            set
            {
                regularExpression = value;
                OnPropertyChanged(nameof(RegularExpression));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text is masked.
        /// </summary>
        public bool IsMaskedText
        {
            get => isMaskedText;
            set
            {
                isMaskedText = value;
                OnPropertyChanged(nameof(IsMaskedText));
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public new string Value
        {
            get => base.Value;
            set
            {
                // always show this values in uppercase.
                base.Value = value.ToUpper();
                // Runs on every assignment so HasError and ToolTip follow the text; the value must
                // be non-null for ToUpper. This hides the base Value, so code holding a
                // ControlViewModelBase reference sets the base property and skips both uppercasing
                // and validation.
                Validate();
                // Raised even when the base setter already raised it for a changed value, so an
                // unchanged value still notifies.
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        public string Mask
        {
            get => mask;
            set
            {
                mask = value;
                OnPropertyChanged(nameof(Mask));
            }
        }

        /// <summary>
        /// Returns the same string as Mask.
        /// </summary>
        public string EmptyContentFormatedTextBox => mask;

        public string ValueType
        {
            get => valueType;
            set
            {
                valueType = value;
                OnPropertyChanged(nameof(ValueType));
            }
        }

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxViewModel"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public TextBoxViewModel(Enterprise.Model.Control control) : base(control)
        {
            // Fields are set directly, so construction raises no change notifications and runs no
            // validation.
            maximumCharacters = control.MaximumCharacters;
            minimumCharacters = control.MinimumCharacters;
            regularExpression = control.RegularExpression;
            // A missing IsMasked counts as not masked.
            isMaskedText = control.IsMasked.HasValue && control.IsMasked.Value;
            mask = control.ControlMask;
            valueType = control.ValueType;
            waterMark = control.Watermark;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>ValidationResult</returns>
        public override ValidationResult Validate()
        {
            // Cleared first so each run judges only the current value.
            HasError = false;

            // The pattern comes from the control definition, not from the RegularExpression
            // property; IsMatch is unanchored, so a pattern like [0-9] accepts "A1B" unless it
            // uses ^ and $.
            if (!string.IsNullOrEmpty(Value) && !string.IsNullOrEmpty(control.RegularExpression) && !Regex.IsMatch(Value, control.RegularExpression))
            {
                ToolTip = Resources.RegExValidator_Wrong_value_format;
                HasError = true;
            }

            // An empty mandatory value wins over any earlier message; the remaining checks run
            // only when this one passes.
            if (IsMandatory && string.IsNullOrEmpty(Value))
            {
                ToolTip = Resources.MandatoryValidationRule_The_field_is_mandatory;
                HasError = true;
            }
            else
            {
                // Example: minimum 3, maximum 5 and value "ABCDEF" fail on length 6 > 5, and the
                // message gets "3" and "5"; an unset limit fills its slot with an empty string.
                // Only the first failing check in this chain sets the message, and it replaces a
                // regex message while HasError stays true.
                if (!string.IsNullOrEmpty(Value) && ((maximumCharacters.HasValue && Value.Length > maximumCharacters.Value && maximumCharacters.Value > 0) || (minimumCharacters.HasValue && Value.Length < minimumCharacters.Value)))
                {
                    HasError = true;
                    ToolTip = string.Format(Resources.LenghtValidatorMessage,
                        minimumCharacters.HasValue ? minimumCharacters.Value.ToString() : string.Empty,
                        maximumCharacters.HasValue ? maximumCharacters.Value.ToString() : string.Empty);
                }
                else if (!string.IsNullOrEmpty(Value) && valueType == "A" && !IsAlphabeticOnlyValue(Value))
                {
                    // Letters, including the listed accented ones, and whitespace only; the value
                    // is already uppercase here.
                    HasError = true;
                    ToolTip = Resources.TextBoxViewModel_IsAlphabeticOnlyField;
                }
                else if (!string.IsNullOrEmpty(Value) && valueType == "N" && !IsNumericOnlyValue(Value))
                {
                    // Digits and whitespace only, so "12 34" passes and "12A" fails.
                    HasError = true;
                    ToolTip = Resources.TextBoxViewModel_IsNumericOnlyField;
                }
                else if (!string.IsNullOrEmpty(Value) && valueType == "ANO" && !IsAlphabeticAndNumericValue(Value))
                {
                    HasError = true;
                    ToolTip = Resources.TextBoxViewModel_IsAlphabeticAndNumericField;
                }
                else if (!string.IsNullOrEmpty(Value) && valueType == "E" && !IsEmailValue(Value))
                {
                    // Checked with the shared email pattern through IsEmailValue.
                    HasError = true;
                    ToolTip = Resources.TextBoxViewModel_IsEmail;
                }

            }

            if (!HasError)
            {
                // Restores the definition's tooltip, dropping any earlier error message.
                ToolTip = control.Tooltip;
            }


            // The message is the tooltip only on failure, empty otherwise.
            return new ValidationResult(!HasError, HasError ? ToolTip : string.Empty);

        }
        #endregion
    }
}
