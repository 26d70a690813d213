/*
 * Validation kinds a text box can use, each with display text in a Description attribute. Select,
 * shown as "-SELECT-", is value 0 and so the default; the length and number limits come in minimum
 * and maximum pairs.
 */
using System.ComponentModel;

namespace SmartButtons.Models
{
    public enum TextBoxValidationType
    {
        [Description("-SELECT-")]
        Select,

        [Description("Mandatory field (required)")]
        Require,

        [Description("Numeric only")]
        NumericOnly,

        [Description("Alphabetical only")]
        AlphabeticalOnly,

        [Description("Alpha-numeric only")]
        AlphaNumericOnly,

        [Description("Regular expression")]
        RegularExpression,

        [Description("Minimum length")]
        MinLength,

        [Description("Maximum length")]
        MaxLength,

        [Description("Minimum number value")]
        MinNumberValue,

        [Description("Maximum number value")]
        MaxNumberValue
    }
}
