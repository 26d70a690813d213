/*
 * Runs one of two branches of script elements, depending on a text condition evaluated against the
 * script's variables. Conditions are comparisons such as "[count] >= 10", joined by AND/OR and
 * grouped with parentheses. The text is split into a flat list of groups, each carrying the
 * operator that links it to the next one, and bracketed groups are split again recursively. The
 * chosen branch runs through the executeButtonScript callback with a child config that shares the
 * parent's variable dictionary, and its cancel and break flags are copied back to the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using System.Text.RegularExpressions;

namespace SmartButtons.ProcessingLogic
{
    class ConditionalAction
    {
        /// <summary>
        /// Two-character operators come first, so both Split and the operator lookup take "&gt;="
        /// rather than "&gt;" for "a &gt;= b". The same list also decides whether a piece of text
        /// holds a comparison at all.
        /// </summary>
        public static readonly string[] PossibleSplitOperators = { "==", "!=", ">=", "<=", ">", "<" };
        private readonly ButtonConfig _buttonConfig;
        private readonly ConfigContainer _configContainer;

        /// <summary>
        /// Rebuilt on every read. It keeps general-storage entries that have string keys and string
        /// values, and renames the keys into identifier form. Two keys that map to the same name
        /// make ToDictionary throw.
        /// </summary>
        public Dictionary<string, string> SpGeneralStorage
        {
            get
            {
                return CoreHelper.Instance.GetAllKeysFromGeneralStorage()
                    .Where(k => k is string).Select(a => new
                    {
                        Key = ReplaceInvalidCharactersIfAny(a as string),
                        Value = CoreHelper.Instance.GetObjectFromGeneralStorage(a)
                    })
                    .Where(a => a.Value is string).ToDictionary(k => k.Key, v => v.Value as string);
            }
        }

        public ConditionalAction(ButtonConfig buttonConfig, ConfigContainer configContainer)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
        }

        /// <summary>
        /// Returns true only when the executed branch asked to break a for-each. It returns false
        /// when no branch ran, after a normal run, and after an error, which also cancels
        /// processing.
        /// </summary>
        internal bool ProcessConditionalAction(Func<ButtonConfig, bool> executeButtonScript)
        {
            try
            {
                IfConditionData cmd = _configContainer.ConditionalAction;

                // This call adds missing general-storage entries into the button's own dictionary,
                // so they stay visible to later steps.
                bool evaluation = EvaluateIfExpressionWithGroups(cmd.Condition, _buttonConfig.VariableVsdValue);
                bool easyMode = false;
                List<XElement> elementsToRun = null;
                if (evaluation)
                {
                    if (cmd.TrueXElements != null && cmd.TrueXElements.Any())
                    {
                        elementsToRun = cmd.TrueXElements;
                        easyMode = cmd.TrueEasyMode;
                    }
                }
                else
                {
                    if (cmd.FalseXElements != null && cmd.FalseXElements.Any())
                    {
                        elementsToRun = cmd.FalseXElements;
                        easyMode = cmd.FalseEasyMode;
                    }
                }
                if (elementsToRun != null)
                {
                    // VariableVsdValue is the same dictionary instance, so any variables the
                    // branch sets are seen by the parent.
                    ButtonConfig subConfig = new ButtonConfig()
                    {
                        ButtonName = _buttonConfig.ButtonName,
                        TerminalInteraction = _buttonConfig.TerminalInteraction,
                        VariableVsdValue = _buttonConfig.VariableVsdValue,
                        IsForEachBody = _buttonConfig.IsForEachBody,
                        ParrentType = _configContainer.Type,
                        ConfigElements = elementsToRun,
                        EasyMode = easyMode
                    };
                    // The callback's return value becomes the parent's cancel flag, replacing any
                    // earlier value.
                    _buttonConfig.CancelProcesing = executeButtonScript(subConfig);
                    _buttonConfig.BreakForEach = subConfig.BreakForEach;
                    if (subConfig.BreakForEach)
                    {
                        subConfig.BreakForEach = false;
                        subConfig.IsForEachBody = false;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while the branch runs, is shown and cancels
                // the rest of the script.
                UIHelper.Instance.ShowMessageBox(
                    "Conditional Action Control failed to build because of: " + ex.Message,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                _buttonConfig.CancelProcesing = true;
            }
            return false;
        }

        /// <summary>
        /// Button variables take precedence: general-storage values are added only for names not
        /// already present. When no dictionary is given, general storage is used alone. A blank
        /// expression or a failed split evaluates to false.
        /// </summary>
        internal bool EvaluateIfExpressionWithGroups(string ifExpression, Dictionary<string, string> varDictionary)
        {
            if (varDictionary == null)
            {
                varDictionary = this.SpGeneralStorage;
            }
            else
            {
                foreach (var storedInSGSVar in this.SpGeneralStorage.Where(a => !varDictionary.ContainsKey(a.Key)))
                {
                    varDictionary[storedInSGSVar.Key] = storedInSGSVar.Value;
                }
            }
            if (string.IsNullOrWhiteSpace(ifExpression) || varDictionary == null)
            {
                return false;
            }

            var baseGroup = new LogicalConditionGroup(ifExpression, LogicalOperator.NOT_FOUND);
            if (!baseGroup.IsGroup)
            {
                return EvaluateIfExpression(baseGroup.Expression, varDictionary);
            }
            // More than 1 expression wrapped in brackets, operators possible
            var linearGroups = new List<LogicalConditionGroup>();
            // Produces a flat left-to-right list. A split failure anywhere makes the whole
            // condition false.
            if (!SplitExpressionByOperator(ifExpression, ref linearGroups))
            {
                return false;
            }

            if (linearGroups.Count == 0)
            {
                return false;
            }

            return EvaluateAllGroups(varDictionary, linearGroups);
        }

        /// <summary>
        /// Folds the groups strictly left to right, with no AND-over-OR precedence. For "A OR B AND
        /// C" with A and B true and C false, the steps are A = true, then true OR true = true, then
        /// true AND false = false. The non-short-circuit &amp; and | evaluate every group.
        /// </summary>
        private bool EvaluateAllGroups(Dictionary<string, string> varDictionary, IReadOnlyCollection<LogicalConditionGroup> groups)
        {
            // The last group has nothing to its right, so any operator left on it is cleared.
            groups.Last().LogicalOperator = LogicalOperator.NOT_FOUND;
            bool evaluation = false;
            LogicalOperator logicalOperator = LogicalOperator.NOT_FOUND;
            foreach (LogicalConditionGroup linearGroup in groups)
            {
                bool stepEvaluation = EvaluateGroup(linearGroup, varDictionary);

                if (logicalOperator == LogicalOperator.NOT_FOUND)
                {
                    evaluation = stepEvaluation;
                }
                else
                {
                    evaluation = logicalOperator == LogicalOperator.AND
                        ? evaluation & stepEvaluation
                        : evaluation | stepEvaluation;
                }

                // A group's operator joins it to the next group, so it is applied on the following
                // iteration.
                logicalOperator = linearGroup.LogicalOperator;
            }
            return evaluation;
        }

        private bool EvaluateGroup(LogicalConditionGroup group, Dictionary<string, string> varDictionary)
        {
            if (!group.IsGroup)
            {
                return EvaluateIfExpression(group.Expression, varDictionary);
            }
            else
            {
                List<LogicalConditionGroup> linearGroups = new List<LogicalConditionGroup>();
                if (!SplitExpressionByOperator(group.Expression, ref linearGroups))
                {
                    return false;
                }

                if (linearGroups.Count == 0)
                {
                    return false;
                }

                return EvaluateAllGroups(varDictionary, linearGroups);
            }
        }

        private bool SplitExpressionByOperator(string expression, ref List<LogicalConditionGroup> groups)
        {
            if (groups == null)
            {
                groups = new List<LogicalConditionGroup>();
            }
            // Trims whitespace and, through the string-taking TrimStart/TrimEnd overloads, stray
            // connective words at either end, ignoring case.
            expression = expression.Trim()
                .TrimStart("or ", StringComparison.OrdinalIgnoreCase).TrimEnd(" or", StringComparison.OrdinalIgnoreCase)
                .TrimStart(" and", StringComparison.OrdinalIgnoreCase).TrimEnd("and ", StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(expression))
            {
                return false;
            }

            LogicalConditionGroup currentGroup = new LogicalConditionGroup(expression, LogicalOperator.NOT_FOUND);
            if (!currentGroup.IsGroup)
            {
                groups.Add(currentGroup);
                return true;
            }

            // A balancing-group pattern that matches each outermost bracket pair together with all
            // its nested brackets, so "(a OR (b AND c))" is one span.
            const string brackets = @"\(((?>[^()]+|\((?<n>)|\)(?<-n>))+(?(n)(?!)))\)";
            MatchCollection matches = Regex.Matches(expression, brackets, RegexOptions.Singleline);
            var excludeIndexesForOperator = new List<KeyValuePair<int, int>>();
            foreach (Match match in matches)
            {
                // Stored as start-inclusive, end-exclusive ranges, so connectives inside brackets
                // are never split points at this level.
                excludeIndexesForOperator.Add(new KeyValuePair<int, int>(match.Index, match.Index + match.Length));
            }

            // A connective must have a space on each side, and it is found case-insensitively.
            int firstOrValue = IndexOfWithExclude(expression, " OR ", excludeIndexesForOperator);
            int firstAndValue = IndexOfWithExclude(expression, " AND ", excludeIndexesForOperator);
            // Whichever connective appears first wins. For example, "[a]==1 AND [b]==2 OR [c]==3"
            // splits at AND and leaves "[b]==2 OR [c]==3" for the recursive call.
            bool andHasPriority = firstAndValue > -1 && (firstOrValue == -1 || firstOrValue > firstAndValue);
            bool orHasPriority = firstOrValue > -1 && (firstAndValue == -1 || firstAndValue > firstOrValue);
            LogicalOperator logicalOperator = LogicalOperator.NOT_FOUND;
            int firstIndex;
            if (andHasPriority)
            {
                logicalOperator = LogicalOperator.AND;
                firstIndex = firstAndValue;
            }
            else if (orHasPriority)
            {
                logicalOperator = LogicalOperator.OR;
                firstIndex = firstOrValue;
            }
            else
            {
                // This could be true only when there are brackets in the second group without logical operator after,
                // because they should be seen as a group already
                groups.Add(new LogicalConditionGroup(expression, logicalOperator));
                return true;
            }

            string leftSide = expression.Substring(0, firstIndex);
            // Skips the operator name (2 characters for OR, 3 for AND) plus its two spaces. An AND
            // at index 6 puts the right side at index 11.
            string rightSide = expression.Substring(firstIndex + logicalOperator.ToString().Length + 2);
            // A right side without any comparison means the connective is part of a value, as in
            // "[name]==Tom and Jerry", so the whole text stays one group.
            if (!PossibleSplitOperators.Any(a => rightSide.Contains(a)))
            {
                groups.Add(new LogicalConditionGroup(expression, LogicalOperator.NOT_FOUND));
                return true;
            }
            groups.Add(new LogicalConditionGroup(leftSide, logicalOperator));
            return !string.IsNullOrWhiteSpace(rightSide) && SplitExpressionByOperator(rightSide, ref groups);
        }

        /// <summary>
        /// Returns the first case-insensitive occurrence that lies outside every exclude range, or
        /// -1. The search starts at index 1, which loses nothing because trimmed text cannot begin
        /// with the leading space of " OR " or " AND ".
        /// </summary>
        private int IndexOfWithExclude(string text, string searchElement, List<KeyValuePair<int,int>> excludeRanges)
        {
            int index;
            if (searchElement.Length > text.Length)
            {
                return -1;
            }
            int lastIndex = 0;
            bool operatorIsInExcludeRange;
            do
            {
                index = text.IndexOf(searchElement, lastIndex+1, StringComparison.OrdinalIgnoreCase);
                lastIndex = index;
                // A hit inside a bracket range makes the next search start one past that index.
                operatorIsInExcludeRange = excludeRanges.Any(a => a.Key <= index && a.Value > index);
            } while (operatorIsInExcludeRange && index > -1);

            return index;
        }

        /// <summary>
        /// Compares one "left op right" condition. A side that names a variable (brackets optional)
        /// is replaced by its value; otherwise it is used as a literal. == and != use exact string
        /// equality, while the other operators use the sign of NaturalStringComparer.Compare. Any
        /// exception is written to the console and yields false.
        /// </summary>
        private bool EvaluateIfExpression(string ifCondition, IReadOnlyDictionary<string, string> varDictionary)
        {
            if (string.IsNullOrWhiteSpace(ifCondition))
            {
                return false;
            }

            bool evaluation = false;
            try
            {
                string[] args = ifCondition.Split(PossibleSplitOperators, StringSplitOptions.None);
                ifCondition = PossibleSplitOperators.FirstOrDefault(a => ifCondition.Contains(a));
                if (ifCondition == null)
                {
                    throw new Exception("the operator selected is not valid. Use one of [" + string.Join(", ", PossibleSplitOperators) + "]");
                }

                // Strips all leading '[' and trailing ']', so "[count]" becomes the key "count".
                string left = args[0].Trim().TrimStart("[".ToCharArray()).TrimEnd("]".ToCharArray());
                if (varDictionary.Keys.Contains(left))
                {
                    left = varDictionary[left];
                }

                string right = args[1].Trim().TrimStart("[".ToCharArray()).TrimEnd("]".ToCharArray());
                if (varDictionary.Keys.Contains(right))
                {
                    right = varDictionary[right];
                }
                NaturalStringComparer comparer = new NaturalStringComparer();
                int result = comparer.Compare(left, right);

                if (ifCondition.Equals("==") && left.Equals(right))
                {
                    evaluation = true;
                }
                else if (ifCondition.Equals("!=") && !left.Equals(right))
                {
                    evaluation = true;
                }
                else if (ifCondition.Equals(">=") && result >= 0)
                {
                    evaluation = true;
                }
                else if (ifCondition.Equals("<=") && result <= 0)
                {
                    evaluation = true;
                }
                else if (ifCondition.Equals(">") && result > 0)
                {
                    evaluation = true;
                }
                else if (ifCondition.Equals("<") && result < 0)
                {
                    evaluation = true;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Conditional Action Control failed to build because of: " + ex.Message);
            }

            return evaluation;
        }

        /// <summary>
        /// Turns a name into identifier form. A leading digit gets an underscore prefix, and every
        /// character other than a letter, digit or underscore becomes '_', so "1st-item" becomes
        /// "_1st_item".
        /// </summary>
        private string ReplaceInvalidCharactersIfAny(string variableName)
        {
            if (string.IsNullOrWhiteSpace(variableName))
            {
                return variableName;
            }

            if (Regex.IsMatch(variableName, @"^\d"))
            {
                variableName = "_" + variableName;
            }

            return Regex.Replace(variableName, "[^a-zA-Z0-9_]", "_");
        }
    }
}
