/*
 * Reads text from terminal output into the variable named by the container's Name. Without a
 * regex, it picks a row, either a fixed Row or the first line containing Value, and cuts a
 * substring at Column for Length characters. With a regex, it joins the lines with "\n" and stores
 * the last group of the first match, or of every match joined with ";". When the supplied lines
 * give nothing, it retries against the lines currently on the terminal screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ProcessingLogic
{
    internal class GetString
    {
        private readonly ButtonConfig _buttonConfig;
        private readonly ConfigContainer _configContainer;
        public GetString(ButtonConfig buttonConfig, ConfigContainer configContainer)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
        }
        /// <summary>
        /// Returns true only when the row search yields null on the first attempt; every other
        /// path, including an exception shown as a warning, returns false.
        /// </summary>
        internal bool ProcessGetString(ReadOnlyCollection<string> allLinesFromTeControl)
        {
            try
            {
                if (string.IsNullOrEmpty(_configContainer.GetString.RegExSearch))
                {
                    var currentScreenTerminalLines = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl);
                    // Uses the supplied lines when they are not null and the current screen lines
                    // otherwise.
                    var returnedStr = TryExtractStringFromResponseLines(allLinesFromTeControl == null ? currentScreenTerminalLines : allLinesFromTeControl);
                    if (returnedStr == null)
                    {
                        return true;
                    }
                    // An empty or whitespace result is retried against the current screen, and the
                    // retry's result is stored even if it is still empty.
                    if (string.IsNullOrWhiteSpace(returnedStr))
                    {
                        returnedStr = TryExtractStringFromResponseLines(currentScreenTerminalLines);
                        _buttonConfig.VariableVsdValue[_configContainer.Name] = returnedStr;
                    }
                    else
                    {
                        _buttonConfig.VariableVsdValue[_configContainer.Name] = returnedStr;
                    }
                }
                else 
                {
                    var returnedStr = string.Empty;
                    string regExStr = _buttonConfig.InsertVariableFunct(_configContainer.GetString.RegExSearch, false, false);
                    // Lines are joined with "\n" so that the pattern can span rows; null or empty
                    // input becomes "".
                    var currentTeControlToString = allLinesFromTeControl.IsNullOrEmpty() ? "" : allLinesFromTeControl.Aggregate((i, j) => i + "\n" + j);
                    if (_configContainer.GetString.SingleMatch) 
                    {
                        // This path passes no options, so the SingleLine setting has no effect on
                        // a single match.
                        Match match = Regex.Match(currentTeControlToString, regExStr);
                        if (!match.Success)
                        {
                            var currentScreenTerminalLines = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl);
                            match = Regex.Match(currentScreenTerminalLines.IsNullOrEmpty() ? "" : currentScreenTerminalLines.Aggregate((i, j) => i + "\n" + j), regExStr);
                        }
                        if (match.Success) 
                        {
                            // With no capture groups Groups.Count is 1, so the whole match is
                            // stored; "(\d+)-(\d+)" on "12-34" stores "34". If neither text
                            // matches, the variable keeps its previous value.
                            int lastGroupPos = match.Groups.Count - 1; 
                            _buttonConfig.VariableVsdValue[_configContainer.Name] =  match.Groups[lastGroupPos].Value;
                        }
                    }
                    else 
                    { 
                        //retrieve string using regular exp
                        var matchesCollection = Regex.Matches(currentTeControlToString, regExStr, _configContainer.GetString.SingleLine ? RegexOptions.Singleline : 0);
                        if (matchesCollection.Count <= 0)
                        {
                            var currentScreenTerminalLines = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl);
                            matchesCollection = Regex.Matches(currentScreenTerminalLines.IsNullOrEmpty() ? "" : currentScreenTerminalLines.Aggregate((i, j) => i + "\n" + j), regExStr, _configContainer.GetString.SingleLine ? RegexOptions.Singleline : 0);
                        }
                        foreach (var match in matchesCollection)
                        {
                            if (match is Match matchStringFromRegEx)
                            {
                                if (matchStringFromRegEx.Groups.Count > 0)
                                {
                                    // take the last group of the match
                                    int lastGroupPos = matchStringFromRegEx.Groups.Count - 1;
                                    // Each match contributes its last group and a ";", so matches
                                    // "a" and "b" build "a;b;".
                                    returnedStr += $"{matchStringFromRegEx.Groups[lastGroupPos].Value};";
                                }
                            }
                        }
                        // Drops the trailing ";" to give "a;b". A lone ";" from a single empty
                        // group, or no matches at all, leaves the variable unchanged.
                        if (returnedStr.Length > 1)
                        {
                            _buttonConfig.VariableVsdValue[_configContainer.Name] = returnedStr.Substring(0, returnedStr.Length - 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox($"Problem occurred when get text from terminal:\n{ex}", MessageBoxImage.Warning);
            }
            return false;
        }

        /// <summary>
        /// Returns null when there are no lines or the search text is not found; in the not-found
        /// case the variable is first set to "".
        /// </summary>
        private string TryExtractStringFromResponseLines(IReadOnlyCollection<string> responseLines)
        {
            if (responseLines == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(_configContainer.Value))
            {
                var searchRowValue = _buttonConfig.InsertVariableFunct(_configContainer.Value, false, true);
                var rowIndex = responseLines.ToList().FindIndex(line => line.IndexOf(searchRowValue, StringComparison.OrdinalIgnoreCase) > -1);
                if (rowIndex == -1)
                {
                    _buttonConfig.VariableVsdValue[_configContainer.Name] = "";
                    return null;
                }
                // Row is 1-based and is written back into the container, so the row found here
                // becomes the stored Row.
                _configContainer.GetString.Row = rowIndex + 1;
            }
            var returnedStr = string.Empty;
            var rowsFromWindow = responseLines.ToList();
            // If Row is past the last line, "" is returned. Column is converted to a 0-based
            // start: Row 2, Column 5 and Length 3 take three characters from index 4 of the second
            // line.
            if (rowsFromWindow.Count >= _configContainer.GetString.Row)
            {
                returnedStr = Classes.Helper.SubstringSafe(rowsFromWindow[_configContainer.GetString.Row - 1], _configContainer.GetString.Column - 1, _configContainer.GetString.Length);
            }
            return returnedStr;
        }
    }
}
