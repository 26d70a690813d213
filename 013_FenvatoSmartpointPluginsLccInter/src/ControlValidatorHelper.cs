/*
 * Validates a form control by its Tag: the tag picks a CustomControlValidator from a fixed table,
 * and tags containing DATE are checked as date formats rather than regular expressions. The value
 * comes from a TextBox's text or a ComboBox's selected value; any other control type is checked as
 * an empty string.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;

    internal class ControlValidatorHelper
    {
        private Dictionary<string, CustomControlValidator> validationTypes;

        public ControlValidatorHelper()
        {
            this.InitializeValidationTypes();
        }

        internal bool IsValidControl(Control control, out string errorMessage)
        {
            bool isValid = false;
            errorMessage = string.Empty;
            // A control with no tag, or with a tag not in the table, returns false with an empty
            // message, so untagged controls never pass.
            string tag = control.Tag as string;
            string value = string.Empty;

            if (control is TextBox)
            {
                value = (control as TextBox).Text;
            }
            else if (control is ComboBox)
            {
                if ((control as ComboBox).SelectedValue != null)
                {
                    value = (control as ComboBox).SelectedValue.ToString();
                }
            }

            if (!string.IsNullOrEmpty(tag) && this.validationTypes.ContainsKey(tag))
            {
                CustomControlValidator validator = this.validationTypes[tag];
                // The table lookup above is case-sensitive, so "cvv" is not found, but this test
                // ignores case. "DATE_MMyy" and "DATE_ddMMMyy" land here, and their pattern string
                // is used as a date format.
                if (tag.IndexOf("DATE", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    isValid = validator.IsValiDate(value, out errorMessage);
                }
                else
                {
                    isValid = validator.IsValid(value, out errorMessage);
                }
            }

            return isValid;
        }

        private void InitializeValidationTypes()
        {
            this.validationTypes = new Dictionary<string, CustomControlValidator>();
            // The name pattern has no anchors, so a match anywhere in the name passes. The CVV and
            // card number patterns are anchored, so the whole text must match; "x123y" fails CVV.
            this.validationTypes.Add("PAX", new CustomControlValidator("[a-zA-Z]{2,}/[a-zA-Z]{1,}", true, Resources.FIELD_FORMAT_ERROR_PASSENGER_NAME_EXAMPLE));
            this.validationTypes.Add("CVV", new CustomControlValidator("^[0-9]{3,4}$", true, Resources.FIELD_FORMAT_ERROR_CVV_EXAMPLE));
            // Two letters followed by 13 to 16 digits: VI plus 16 digits passes, while a 12-digit
            // number or embedded spaces fail.
            this.validationTypes.Add("CC_NUMBER", new CustomControlValidator("^[a-zA-Z]{2}[0-9]{13,16}$", true, Resources.FIELD_FORMAT_ERROR_CREDIT_CARD_NUMBER_EXAMPLE));
            this.validationTypes.Add("E_MAIL", new CustomControlValidator(@"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$", true, Resources.FIELD_FORMAT_ERROR_EMAIL_EXAMPLE));
            this.validationTypes.Add("DATE_MMyy", new CustomControlValidator("MMyy", true, Resources.FIELD_FORMAT_ERROR_MMYY_DATE_EXAMPLE));
            this.validationTypes.Add("DATE_ddMMMyy", new CustomControlValidator("ddMMMyy", true, Resources.FIELD_FORMAT_ERROR_DDMMMYY_DATE_EXAMPLE));
        }
    }
}
