/*
 * Holds one field rule (a pattern, a mandatory flag and a format hint) and checks values against
 * it either as a regular expression or as an exact date format.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;

    internal class CustomControlValidator
    {
        public CustomControlValidator(string regularExpresion, bool isMandatory, string formatExample)
        {
            this.RegularExpresion = regularExpresion;
            this.IsMandatory = isMandatory;
            this.FormatExample = formatExample;
        }

        public bool IsMandatory { get; set; }
        public string RegularExpresion { get; set; }
        public string FormatExample { get; set; }

        /// <summary>
        /// A mandatory empty value reports the mandatory message and skips the pattern. Otherwise
        /// the value must match the pattern ignoring case, and a failure message is
        /// FIELD_FORMAT_ERROR followed by FormatExample.
        /// </summary>
        public bool IsValid(string value, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool isValid = true;
            if (IsMandatory == true && string.IsNullOrEmpty(value))
            {
                isValid = false;
                errorMessage = Resources.MANDATORY_FIELD_ERROR;
            }

            if (isValid == true && !Regex.IsMatch(value, this.RegularExpresion, RegexOptions.IgnoreCase))
            {
                isValid = false;
                errorMessage = Resources.FIELD_FORMAT_ERROR + this.FormatExample;
            }

            return isValid;
        }

        /// <summary>
        /// Same flow as IsValid, but RegularExpresion is read as a DateTime format for the
        /// invariant culture with DateTimeStyles.None, so leading or trailing spaces make the value
        /// fail.
        /// </summary>
        public bool IsValiDate(string value, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool isValid = true;

            if (IsMandatory == true && string.IsNullOrEmpty(value))
            {
                isValid = false;
                errorMessage = Resources.MANDATORY_FIELD_ERROR;
            }

            DateTime result;

            if (isValid == true && !DateTime.TryParseExact(value, this.RegularExpresion, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                isValid = false;
                errorMessage = Resources.FIELD_FORMAT_ERROR + this.FormatExample;
            }

            return isValid;
        }
    }
}
