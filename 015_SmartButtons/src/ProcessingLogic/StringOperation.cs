/*
 * Applies one configured text operation to a button element's value and stores the result as a
 * variable named after the element. Variables are first substituted into every custom attribute,
 * with the results written back into the element's own dictionary, and then into the value. The
 * OperationType attribute selects the operation, and an unknown type keeps the substituted value
 * unchanged. Any exception shows a message and stores an empty string instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using SmartButtons.Classes;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ProcessingLogic
{
    internal class StringOperation
    {
        private readonly SmartButtons.Models.ButtonConfig _buttonConfig;
        private readonly SmartButtons.Models.ConfigContainer _configContainer;

        public StringOperation(SmartButtons.Models.ButtonConfig buttonConfig, SmartButtons.Models.ConfigContainer configContainer)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
        }

        internal void ProcessStringOperation()
        {
            Dictionary<string, string> attributeDict = _configContainer.CustomAttributes;
            // OperationType is read before the substitution loop, so its value is taken literally.
            string operationType = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "OperationType");

            // Keys are copied to an array because the loop writes into the same dictionary it
            // walks.
            foreach (string attrKey in attributeDict.Keys.ToArray())
            {
                attributeDict[attrKey] = _buttonConfig.InsertVariableFunct(attributeDict[attrKey], false, false);
            }

            try
            {
                string strValue = _buttonConfig.InsertVariableFunct(_configContainer.Value, false, false);
                // A null result becomes empty so every operation works on a string.
                if (string.IsNullOrEmpty(strValue))
                {
                    strValue = string.Empty;
                }

                switch (operationType)
                {
                    case "StringLength":
                    {
                        strValue = strValue.Length.ToString();
                        break;
                    }
                    case "IndexOf":
                    {
                        string indexOfType = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "Type");
                        string searchForString = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "SearchString");
                        // An empty search string gives -1. The search ignores case: in "ABCABC",
                        // "bc" gives 1 for First and 4 for Last, and any other Type leaves the
                        // text unchanged.
                        if (string.IsNullOrEmpty(searchForString))
                        {
                            strValue = "-1";
                            break;
                        }

                        if (string.Equals(indexOfType, "First"))
                        {
                            strValue = strValue.IndexOf(searchForString, StringComparison.OrdinalIgnoreCase).ToString();
                        }
                        else if (string.Equals(indexOfType, "Last"))
                        {
                            strValue = strValue.LastIndexOf(searchForString, StringComparison.OrdinalIgnoreCase).ToString();
                        }

                        break;
                    }
                    case "CharacterCasing":
                    {
                        string characterCasingType = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "Type");
                        // Casing follows the current culture; other Type values leave the text
                        // unchanged.
                        if (string.Equals(characterCasingType, "ToLowerCase", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = strValue.ToLower();
                        }
                        else if (string.Equals(characterCasingType, "ToUpperCase", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = strValue.ToUpper();
                        }

                        break;
                    }
                    case "Replace":
                    {
                        string searchStr = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "ReplaceFrom");
                        string replaceStr = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "ReplaceTo");
                        // Matching is case-sensitive. An empty ReplaceFrom makes Replace throw,
                        // which ends in the catch with an empty result.
                        strValue = strValue.Replace(searchStr, replaceStr);
                        break;
                    }
                    case "Trim":
                    {
                        string trimType = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "Type");
                        string trimString = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "TrimString");
                        // Without TrimString, whitespace is trimmed; with it, that string is
                        // removed case-insensitively from the chosen end or ends. Other Type
                        // values leave the text unchanged.
                        if (string.Equals(trimType, "StartEnd", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = string.IsNullOrEmpty(trimString) ? strValue.Trim() : strValue.TrimStart(trimString, StringComparison.OrdinalIgnoreCase).TrimEnd(trimString, StringComparison.OrdinalIgnoreCase);
                        }
                        else if (string.Equals(trimType, "Start", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = string.IsNullOrEmpty(trimString) ? strValue.TrimStart() : strValue.TrimStart(trimString, StringComparison.OrdinalIgnoreCase);
                        }
                        else if (string.Equals(trimType, "End", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = string.IsNullOrEmpty(trimString) ? strValue.TrimEnd() : strValue.TrimEnd(trimString, StringComparison.OrdinalIgnoreCase);
                        }

                        break;
                    }
                    case "Substring":
                    {
                        // An unparsable StartFrom counts as 0 and negatives are raised to 0. A
                        // Length that is 0, unparsable or past the end takes the rest, so
                        // "ABCDEFG" from 2 with length 10 gives "CDEFG". A start past the end or a
                        // negative Length makes Substring throw, and the catch stores an empty
                        // string.
                        int.TryParse(SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "StartFrom"), out int start);
                        start = start < 0 ? 0 : start;
                        int.TryParse(SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "Length"), out int length);
                        length = length == 0 || length > strValue.Length - start ? strValue.Length - start : length;

                        strValue = strValue.Substring(start, length);
                        break;
                    }
                    case "Regex":
                    {
                        string pattern = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "Pattern");
                        if (string.IsNullOrEmpty(pattern))
                        {
                            throw new Exception("Invalid Regular expression pattern specified");
                        }

                        bool.TryParse(SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "IgnoreCase"), out bool ignoreCase);
                        bool.TryParse(SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "SingleLineMethod"), out bool singleLineMethod);
                        bool.TryParse(SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "SingleMatch"), out bool singleMatch);
                        string matchGroups = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "MatchGroups");
                        int groupNumberValue = -1;
                        // An absent GroupNumberValue stays -1, but one that fails to parse becomes
                        // 0, because TryParse sets its output to 0 on failure.
                        string groupNumberValueStr = SmartButtons.Classes.Helper.ReadAttribute(attributeDict, "GroupNumberValue");
                        if (!string.IsNullOrEmpty(groupNumberValueStr))
                        {
                            int.TryParse(groupNumberValueStr, out groupNumberValue);
                        }

                        // Equivalent to combining whichever of IgnoreCase and Singleline are set.
                        RegexOptions options = ignoreCase && singleLineMethod ? RegexOptions.IgnoreCase | RegexOptions.Singleline : ignoreCase ? RegexOptions.IgnoreCase : singleLineMethod ? RegexOptions.Singleline : RegexOptions.None;

                        string matchResult = string.Empty;
                        // SingleMatch takes only the first match. Otherwise every match is
                        // converted and the results are joined with ';', and no match gives an
                        // empty string.
                        if (singleMatch)
                        {
                            Match match = Regex.Match(strValue, pattern, options);
                            if (match.Success)
                            {
                                matchResult = SmartButtons.Classes.Helper.MatchGroup(match, matchGroups, groupNumberValue);
                            }
                        }
                        else
                        {
                            List<string> allResults = new List<string>();
                            foreach (Match match in Regex.Matches(strValue, pattern, options))
                            {
                                if (match.Success)
                                {
                                    allResults.Add(SmartButtons.Classes.Helper.MatchGroup(match, matchGroups, groupNumberValue));
                                }
                            }

                            matchResult = string.Join(";", allResults);
                        }

                        strValue = matchResult;
                        break;
                    }
                }

                _buttonConfig.VariableVsdValue[_configContainer.Name] = strValue;
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons String Operation exception", new List<string> { ex.Message }, MessageBoxImage.Exclamation);
                _buttonConfig.VariableVsdValue[_configContainer.Name] = string.Empty;
            }
        }
    }
}
