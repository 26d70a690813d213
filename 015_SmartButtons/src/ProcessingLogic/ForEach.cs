/*
 * Runs a loop block from a button script, either over a comma- or semicolon-separated list of
 * items or over an integer range, and executes the block's action elements once per item through a
 * runner delegate supplied by the caller. ExecuteForEachRecursively picks the loop kind.
 * ExecuteForEachLogic stores each item in freshly named entries of the shared ButtonConfig's
 * VariableVsdValue and rewrites the [@], [@value] and [@key] placeholders in copies of the action
 * XML to point at those entries. ExecuteForEachButtonConfig then runs the rewritten actions.
 * Nested loops re-enter ExecuteForEachRecursively, and the CancelProcesing flag, which is set from
 * the runner's result, stops iteration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ProcessingLogic
{
    internal class ForEach
    {
        private readonly ConfigContainer   _configContainer;
        private readonly ButtonConfig      _buttonConfig;
        private readonly ButtonsVm         _buttonVm;
        /// <summary>
        /// Passed unchanged as the third argument of every runner call made by
        /// ExecuteForEachButtonConfig.
        /// </summary>
        private readonly bool              _forceRunOtherScript;
        internal ForEach(ConfigContainer configContainer,ButtonConfig buttonConfig,ButtonsVm buttonVm, bool forceRunOtherScript)
        {
            _configContainer    = configContainer;
            _buttonConfig       = buttonConfig;
            _forceRunOtherScript = forceRunOtherScript;
            _buttonVm           = buttonVm;
        }
        /// <summary>
        /// Entry point: any exception thrown anywhere in the loop, including in nested loops, ends
        /// the whole loop and is shown to the user as an error message instead of propagating.
        /// </summary>
        internal void ExecuteForEach(Func<ButtonConfig, bool, bool, bool> runSmartButton)
        {
            try
            {
                ExecuteForEachRecursively(_configContainer, runSmartButton);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox($"Problem occurred when processing ForEach method:\n{ex}", MessageBoxImage.Error);
            }
        }
        internal void ExecuteForEachRecursively(ConfigContainer configElements, Func<ButtonConfig, bool, bool, bool> runSmartButton)
        {
            if (!string.IsNullOrEmpty(configElements.ForEachEle.ElementsString))
            {
                // Variables in the list text are expanded before splitting, and the expanded text
                // is written back into ElementsString. Trim applies only to the whole string, so
                // "a, b" yields "a" and " b", and "a,,b" yields an empty middle item that still
                // runs the body.
                configElements.ForEachEle.ElementsString = _buttonConfig.InsertVariableFunct(configElements.ForEachEle.ElementsString,false,true);
                configElements.ForEachEle.ElementsList = new List<string>(configElements.ForEachEle.ElementsString.Trim().Split(new[] { ',', ';' }));
                foreach (var ele in configElements.ForEachEle.ElementsList)
                {
                    // A false result means the body asked to break or cancel, so the remaining
                    // items are skipped.
                    if(!ExecuteForEachLogic(ele, configElements, runSmartButton))break;
                    if (_buttonConfig.CancelProcesing) return;
                }
            }
            else if (configElements.ForEachEle.ForStatement != null)
            {
                var forStatementElement = configElements.ForEachEle.ForStatement;
                // Each bound may be a literal or a variable; any text that does not parse as an
                // int comes back as -1.
                var startNumber = GetValueFromVariableOrInt(forStatementElement.StartNumber);
                var endNumber = GetValueFromVariableOrInt(forStatementElement.EndNumber);
                var step = GetValueFromVariableOrInt(forStatementElement.Step);
                // Because -1 is the failure sentinel, a literal -1 start or end is rejected too;
                // the step must be positive, otherwise the loop below would never advance.
                if (startNumber == -1 || endNumber == -1 || step <= 0)
                {
                    UIHelper.Instance.ShowMessageBox("Problem occurred when processing ForEach method:\nInvalid For loop values specified", MessageBoxImage.Error);
                    _buttonConfig.CancelProcesing = true;
                    return;
                }
                // The range is inclusive and can run downwards: start 1, end 5 gives count 4+1=5
                // and values 1..5; start 5, end 1 gives 5,4,3,2,1. When start equals end, count
                // stays 0 and the body does not run.
                var isReverse = startNumber > endNumber;
                var count = startNumber >= endNumber ? startNumber - endNumber : endNumber - startNumber;
                if (count > 0)
                {
                    count++;
                }
                // The cap limits the span of i, not the number of runs: with step 2, start 1 and
                // end 5, i takes 0, 2 and 4, giving values 1, 3 and 5.
                if (count > 1000)
                {
                    count = 1000;
                }
                for (var i = 0; i < count; i += step)
                {
                    // User cancellation is checked before every iteration and ends the loop at
                    // once.
                    if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig)) return;
                    var value = isReverse ? startNumber - i : startNumber + i;
                    // For-loop items have no key/value parts, so isForEach is false and only [@]
                    // is rewritten.
                    if (!ExecuteForEachLogic(value.ToString(), configElements, runSmartButton, false)) break;
                    if (_buttonConfig.CancelProcesing) break;
                }
            }
        }

        /// <summary>
        /// Returns false only when a body run directly from the flat path reports a break or
        /// cancel; otherwise it returns true so the caller keeps iterating.
        /// </summary>
        private bool ExecuteForEachLogic(string item, ConfigContainer configElements, Func<ButtonConfig, bool, bool, bool> runSmartButton, bool isForEach = true)
        {
            var key     = string.Empty;
            var value   = string.Empty;
            // A new GUID per iteration gives each item its own variable names, so nested loops
            // don't overwrite the outer loop's entries.
            var varNameFromGuid = Guid.NewGuid().ToString();
            var varNameKeyValue = $"keyvalue_{varNameFromGuid}";
            _buttonConfig.VariableVsdValue[varNameKeyValue] = item;
            var varNameValue = $"value_{varNameFromGuid}";
            var varNameKey = $"key_{varNameFromGuid}";
            if (isForEach)
            {
                // List items may use the form "value**key": "apple**1" gives value "apple" and key
                // "1". An item without "**" leaves both empty, and because empty parts are
                // dropped, "**1" gives value "1" and an empty key.
                if (item?.Contains("**") == true)
                {
                    var keyValueArray = item.Split(new string[] { "**" }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyValueArray.Length > 0)
                    {
                        value = keyValueArray[0];
                        key = keyValueArray.Length == 2 ? keyValueArray[1] : string.Empty;
                    }
                }
                _buttonConfig.VariableVsdValue[varNameValue] = value;
                _buttonConfig.VariableVsdValue[varNameKey] = key;
            }
            var tempStringList = new List<string>();
            var tempXElementsList = new List<XElement>();
            // The action elements are serialized to strings so that each iteration rewrites and
            // parses fresh copies and the stored originals keep their placeholders.
            configElements.ForEachEle.ActionXElements.ForEach(xElement =>
            {
                tempStringList.Add(xElement.ToString());
            });
            foreach (var ele in tempStringList)
            {
                var tempEleStr = ele;
                if (!ele.Trim().ToLower().StartsWith("<foreach>"))
                {
                    // An element that contains a nested loop is rewritten through a tree walk that
                    // stops at the nested loop, leaving its placeholders for that loop's own
                    // iterations.
                    if (ele.ToLower().Contains("<foreach>"))
                    { 
                        tempEleStr = ReplaceVariableRecursive(XElement.Parse(tempEleStr), varNameKeyValue, varNameValue, varNameKey, isForEach).ToString();
                    }
                    else
                    {
                        tempEleStr = ele.Replace("[@]", "[" + varNameKeyValue + "]");
                        if (isForEach)
                        {
                            // The brackets are escaped so that "[@value]" matches literally;
                            // matching ignores case and times out after five seconds.
                            tempEleStr = Regex.Replace(tempEleStr, "[@value]".Replace("[", @"\[").Replace("]", @"\]"), "[" + varNameValue + "]", RegexOptions.IgnoreCase,TimeSpan.FromSeconds(5));
                            tempEleStr = Regex.Replace(tempEleStr, "[@key]".Replace("[", @"\[").Replace("]", @"\]"), "[" + varNameKey + "]", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5));
                        }
                    }
                }
                tempXElementsList.Add(XElement.Parse(tempEleStr));
            }
            if (tempXElementsList.Any() && !tempXElementsList.Any(x => x.Name.LocalName.ToString().ToLower().StartsWith("<foreach>")))
            {
                // A true result from the body run means break or cancel, which is reported upward
                // as false so that the outer loop stops.
                if (ExecuteForEachButtonConfig(configElements, _buttonConfig, tempXElementsList.ToList(),runSmartButton))return false;
            }
            else
            {
                // Collects consecutive ordinary elements and runs them as one batch before each
                // loop element, reads that element as a nested loop container and recurses into
                // it, then runs any trailing batch.
                var elementsToRun = new List<XElement>();
                foreach (var ele in tempXElementsList)
                {
                    if (ele.Name.LocalName.ToLower().StartsWith("<foreach>"))
                    {
                        if (elementsToRun.Any() && ExecuteForEachButtonConfig(configElements, _buttonConfig, elementsToRun.ToList(), runSmartButton) ) 
                        {
                            elementsToRun.ToList().Clear();
                            break;
                        }
                        elementsToRun.ToList().Clear();
                        var nestedForEach = ReadXmlUIElements.ReadForEachXml(ele);
                        ExecuteForEachRecursively(nestedForEach, runSmartButton);
                    }
                    else
                    {
                        elementsToRun.Add(ele);
                    }
                }
                if (elementsToRun.Any())
                {
                    ExecuteForEachButtonConfig(configElements, _buttonConfig, elementsToRun.ToList(), runSmartButton);
                    elementsToRun.ToList().Clear();
                }
            }
            return true;
        }
        /// <summary>
        /// Rewrites placeholders only in the text of leaf elements and descends through the
        /// children of every other element. Elements whose name starts with "foreach" are returned
        /// untouched together with their whole subtree.
        /// </summary>
        private XElement ReplaceVariableRecursive(XElement xSourceElement, string varNameKeyValue, string varNameValue, string varNameKey, bool isForEach)
        {
            if (xSourceElement.Name.LocalName.ToLower().StartsWith("foreach"))
            {
                return xSourceElement;
            }
            if (!xSourceElement.HasElements)
            {
                xSourceElement.Value = xSourceElement.Value.Replace("[@]", "[" + varNameKeyValue + "]");
                if (isForEach)
                {
                    xSourceElement.Value = Regex.Replace(xSourceElement.Value, "[@value]".Replace("[", @"\[").Replace("]", @"\]"), "[" + varNameValue + "]", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5));
                    xSourceElement.Value = Regex.Replace(xSourceElement.Value, "[@key]".Replace("[", @"\[").Replace("]", @"\]"), "[" + varNameKey + "]", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5));
                }
                
                return xSourceElement;
            }
            foreach (var element in xSourceElement.Elements())
            {
                element.ReplaceWith(ReplaceVariableRecursive(element, varNameKeyValue, varNameValue, varNameKey, isForEach));
            }
            return xSourceElement;
        }

        /// <summary>
        /// Builds a temporary config for the body from the rewritten actions, the parent's
        /// VariableVsdValue (which holds the loop variables) and the loop's EasyMode, then runs it.
        /// Returns true when the user cancelled, the body set BreakForEach, or the runner's result
        /// set CancelProcesing.
        /// </summary>
        private bool ExecuteForEachButtonConfig(ConfigContainer configContainer, ButtonConfig config, IEnumerable<XElement> actionList, Func<ButtonConfig, bool, bool, bool> runSmartButton)
        {
            if (_buttonVm.HandleUserRequestedCancellationOfScript(_buttonConfig)) return true;
            var forEachBodyButtonConfig = new ButtonConfig
            {
                ButtonName          = config.ButtonName,
                TerminalInteraction = config.TerminalInteraction,
                ConfigElements      = actionList.ToList(),
                EasyMode            = configContainer.ForEachEle.EasyMode,
                VariableVsdValue    = config.VariableVsdValue,
                IsForEachBody = true
            };
            // The runner's boolean result becomes the parent's cancel flag, which both loop kinds
            // check after each item.
            config.CancelProcesing = runSmartButton(forEachBodyButtonConfig, false, _forceRunOtherScript);
            forEachBodyButtonConfig.IsForEachBody = false;
            if (forEachBodyButtonConfig.BreakForEach || config.CancelProcesing)
            {
                forEachBodyButtonConfig.BreakForEach = false;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Expands a variable reference first, then parses an int; unparseable text yields -1,
        /// which the caller treats as invalid.
        /// </summary>
        private int GetValueFromVariableOrInt(string value)
        {
            if (Helper.IsVariable(value))
            {
                value = _buttonConfig.InsertVariableFunct(value, false, true);
            }
            if (int.TryParse(value, out var intValue))
            {
                return intValue;
            }
            else
            {
                return -1;
            }
        }
    }
}
