/*
 * Defines string constants for string-operation setting names and their option values, plus an
 * attribute that attaches tooltip text to classes, structs or fields.
 */
using System;
using System.Xml.Serialization;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Values repeat across groups; RegexLast and LastIndexOf are both "Last". So a value is
    /// distinct only within its own operation's settings.
    /// </summary>
    public class StringOperationConstant
    {
        public const string Type = nameof(Type);
        public const string CharacterCasing = nameof(CharacterCasing);
        public const string Trim = nameof(Trim);
        public const string TrimString = nameof(TrimString);
        public const string Replace = nameof(Replace);
        public const string ReplaceFrom = nameof(ReplaceFrom);
        public const string ReplaceTo = nameof(ReplaceTo);
        public const string Substring = nameof(Substring);
        /// <summary>
        /// Substring settings use the short names "StartFrom" and "Length" instead of their
        /// constant names.
        /// </summary>
        public const string SubstringStartFrom = "StartFrom";
        public const string SubstringLength = "Length";
        #region character casing
        public const string ToLowerCase = nameof(ToLowerCase);
        public const string ToUpperCase = nameof(ToUpperCase);
        #endregion
        #region trim
        /// <summary>
        /// Which sides to trim: start only, end only, or both.
        /// </summary>
        public const string TrimStart = "Start";
        public const string TrimEnd = "End";
        public const string TrimStartEnd = "StartEnd";
        #endregion
        #region regex
        public const string Regex = nameof(Regex);
        public const string Pattern = nameof(Pattern);
        public const string IgnoreCase = nameof(IgnoreCase);
        public const string SingleLineMethod = nameof(SingleLineMethod);
        public const string SingleMatch = nameof(SingleMatch);
        public const string MatchGroups = nameof(MatchGroups);
        public const string RegexNo = "No";
        public const string RegexGroupNumber = "GroupNumber";
        public const string RegexLast = "Last";
        public const string RegexGroupNumberValue = "GroupNumberValue";
        #endregion
        #region IndexOf
        public const string IndexOf = nameof(IndexOf);
        public const string FirstIndexOf = "First";
        public const string LastIndexOf = "Last";
        public const string IndexOfSearchString = "SearchString";
        #endregion
        #region Length
        public const string StringLength = nameof(StringLength);
        #endregion
    }

    /// <summary>
    /// Can be placed on classes, structs and fields, and keeps the given text in the public Tooltip
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
    public class ToolTipAttribute : Attribute
    {
        public string Tooltip;

        public ToolTipAttribute(string tooltip)
        {
            this.Tooltip = tooltip;
        }
    }
}
