/*
 * Holds the settings for each kind of string operation and turns the ones for a chosen operation
 * type into `<Argument>` elements. The option arrays feed the dialog's selection lists. `GetXml`
 * picks which properties to write based on the operation type name. Changing the regex match group
 * also shows or hides the group-number field.
 */
namespace SmartButtons.Controls.MagicButtonsDialogs
{
    using System.ComponentModel;

    using JetBrains.Annotations;

    public class StringOperation : INotifyPropertyChanged
    {
        /// <summary>
        /// These values are written unchanged into the XML, so their spelling must match what the
        /// reader of that XML expects.
        /// </summary>
        private readonly string[] _regexMatchGroups = { "No", "GroupNumber", "Last" };
        private readonly string[] _trimOptions = { "StartEnd", "Start", "End" };
        private readonly string[] _characterCasingOptions = { "ToLowerCase", "ToUpperCase" };

        /// <summary>
        /// Starts as "No", which matches `ShowRegexGroupNumber` starting out false.
        /// </summary>
        string _selectedRegexMatchGroup = "No";
        string[] _indexOfOptions = new[] { "First", "Last" };

        [UsedImplicitly]
        public string[] RegexMatchGroupList
        {
            get { return _regexMatchGroups; }
        }
        [UsedImplicitly]
        public string[] CharacterCases
        {
            get { return _characterCasingOptions; }
        }
        [UsedImplicitly]
        public string[] TrimOptions
        {
            get { return _trimOptions; }
        }
        [UsedImplicitly]
        public string[] IndexOfOptions
        {
            get { return _indexOfOptions; }
        }
        [UsedImplicitly]
        public int SubstringLength { get; set; }
        [UsedImplicitly]
        public int SubstringStartsFromIndex { get; set; }
        [UsedImplicitly]
        public string IndexOfSearchString { get; set; }
        [UsedImplicitly]
        public string ReplaceFrom { get; set; } = string.Empty;
        [UsedImplicitly]
        public string ReplaceTo { get; set; }
        [UsedImplicitly]
        public string TrimString { get; set; }
        [UsedImplicitly]
        public string SelectedTrimType { get; set; } = "StartEnd";
        [UsedImplicitly]
        public string CharacterCasing { get; set; }
        [UsedImplicitly]
        public string SelectedCharacterCase { get; set; } = "ToLowerCase";
        [UsedImplicitly]
        public string SelectedIndexOf { get; set; } = "First";
        [UsedImplicitly]
        public string RegularExpressionPattern { get; set; }
        [UsedImplicitly]
        public bool RegexSingleMatch { get; set; }
        [UsedImplicitly]
        public bool RegexSingleLineMethod { get; set; }
        [UsedImplicitly]
        public bool RegexIgnoreCase { get; set; }
        public string SelectedRegexMatchGroup
        {
            get { return _selectedRegexMatchGroup; }
            set
            {
                _selectedRegexMatchGroup = value;
                // Only the exact value "GroupNumber" shows the number field. Only
                // `ShowRegexGroupNumber` is announced here, not this property.
                ShowRegexGroupNumber = string.Equals(value, "GroupNumber");
                OnPropertyChanged("ShowRegexGroupNumber");
            }
        }

        public bool ShowRegexGroupNumber { get; set; }

        [UsedImplicitly]
        public int RegexGroupNumber { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string AddArgument(string key, string value, bool isCData = false)
        {
            // Plain arguments put a null value out as empty content. For example, ("Type",
            // "Start") becomes `<Argument Name="Type">Start</Argument>`.
            if (!isCData)
                return ("<Argument Name=\"" + key + "\">" + (value ?? string.Empty) + "</Argument>");
            
            // The CDATA form keeps characters such as < and & literal. For this reason every
            // free-text value (trim string, replace text, search string, pattern) is written this
            // way.
            return ("<Argument Name=\"" + key + "\"><![CDATA[" + value + "]]></Argument>");
        }
        internal string GetXml(string operationType)
        {
            string argumentXml = string.Empty;
            // Operation types without a case here, including "StringLength", produce an empty
            // string.
            switch (operationType)
            {
                case "CharacterCasing":
                    argumentXml = AddArgument("Type", SelectedCharacterCase);
                    break;
                case "Trim":
                    argumentXml = AddArgument("Type", SelectedTrimType) + AddArgument("TrimString", TrimString, true);
                    break;
                case "Replace":
                    argumentXml = AddArgument("ReplaceFrom", ReplaceFrom, true) + AddArgument("ReplaceTo", ReplaceTo, true);
                    break;
                case "Substring":
                    // Both numbers are written as plain integers, so a start of 2 and a length of
                    // 5 become "2" and "5".
                    argumentXml = AddArgument("StartFrom", SubstringStartsFromIndex.ToString()) + AddArgument("Length", SubstringLength.ToString());
                    break;
                case "IndexOf":
                    argumentXml = AddArgument("Type", SelectedIndexOf) + AddArgument("SearchString", IndexOfSearchString, true);
                    break;
                case "Regex":
                    // The boolean flags are written as "True" or "False".
                    argumentXml = AddArgument("Pattern", RegularExpressionPattern, true) + AddArgument("IgnoreCase", RegexIgnoreCase.ToString()) + AddArgument("SingleLineMethod", RegexSingleLineMethod.ToString()) + AddArgument("SingleMatch", RegexSingleMatch.ToString()) + AddArgument("MatchGroups", SelectedRegexMatchGroup);
                    // The group number is added only when a specific group is chosen. For example,
                    // group 1 adds a GroupNumberValue argument of "1".
                    if (string.Equals(SelectedRegexMatchGroup, "GroupNumber"))
                    {
                        argumentXml += AddArgument("GroupNumberValue", RegexGroupNumber.ToString());
                    }

                    break;
            }
            return argumentXml;
        }
    }
}
