/*
 * Reduces a semicolon-separated collection held in a config container's value to one result and
 * stores it in the button config's VariableVsdValue under the container's name.
 * ProcessManageCollection expands variables in the value, splits it, and hands the pieces to
 * GetElementFromCollection. Each piece becomes a key/value pair, may be deduplicated, and is then
 * reduced by the configured action: all, first, last, minimum, maximum, count, sum or average.
 * Numeric actions parse with the invariant culture and skip text that does not parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SmartButtons.ViewModels;
using SmartButtons.Models;
using SmartButtons.Classes;

namespace SmartButtons.ProcessingLogic
{
    internal class ManageCollection
    {
        private readonly ButtonConfig _buttonConfig;
        private readonly ConfigContainer _configContainer;

        public ManageCollection(ButtonConfig buttonConfig, ConfigContainer configContainer)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
        }

        internal void ProcessManageCollection()
        {
            // When IsNullOrEmpty holds for the value, nothing is written, so any earlier entry for
            // this name in VariableVsdValue stays as it was.
            if (_configContainer.Value.IsNullOrEmpty())
                return;

            // Splitting happens after variable insertion, so an inserted value that contains ';'
            // also yields separate elements; empty pieces are dropped, so "a;;b" gives ["a", "b"].
            var collectionValue = _configContainer.Value.InsertVariableToString(true, _buttonConfig, true).Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            var collectionList = collectionValue.ToList();
            var manageCollectionConfiguration = _configContainer.ManageCollectionEle;
            // The indexer assignment replaces any earlier result stored under the same name.
            _buttonConfig.VariableVsdValue[_configContainer.Name] = GetElementFromCollection(collectionList, manageCollectionConfiguration);
        }

        private string GetElementFromCollection(IEnumerable<string> collectionList, ManageCollectionElement configManageCollection)
        {
            var keyValueCollection = collectionList.Select(a =>
            {
                bool isValueKey;
                return GetKeyValue(a, out isValueKey);
            }).ToArray();

            // GroupBy keeps groups in first-seen order and FirstOrDefault takes the first member,
            // so the earliest duplicate survives. Element compares key and value together, Key and
            // Value compare one side only, and any other UniqueType keeps duplicates.
            switch (configManageCollection.UniqueType)
            {
                case DistinctEnumType.Element:

                    keyValueCollection = keyValueCollection.GroupBy(a => new {a.Value, a.Key})
                        .Select(a => a.FirstOrDefault()).ToArray();
                    break;
                case DistinctEnumType.Key:
                    keyValueCollection = keyValueCollection.GroupBy(a => a.Key)
                        .Select(a => a.FirstOrDefault()).ToArray();
                    break;
                case DistinctEnumType.Value:
                    keyValueCollection = keyValueCollection.GroupBy(a => a.Value)
                        .Select(a => a.FirstOrDefault()).ToArray();
                    break;
            }

            if (configManageCollection.ActionType == CmbManagingCollectionActionType.ReturnAll)
            {
                // When every pair has equal key and value (plain entries), keys are returned
                // regardless of ReturnKeyValue; otherwise each pair is formatted by
                // ReturnKeyOrValue. An empty collection satisfies All and yields an empty string.
                var elements = keyValueCollection.All(a => a.Value.Equals(a.Key)) ? keyValueCollection.Select(a => a.Key) : keyValueCollection.Select(a => ReturnKeyOrValue(a, configManageCollection.ReturnKeyValue));
                return string.Join(";", elements);
            }

            string elementToReturn;

            switch (configManageCollection.ActionType)
            {
                case CmbManagingCollectionActionType.First:
                    // On an empty collection FirstOrDefault gives a pair with null key and value,
                    // so Key, Value and ValueKey all return null here; the same holds for Last.
                    var first = keyValueCollection.FirstOrDefault();
                    elementToReturn = ReturnKeyOrValue(first, configManageCollection.ReturnKeyValue);
                    break;
                case CmbManagingCollectionActionType.Last:
                    var last = keyValueCollection.LastOrDefault();
                    elementToReturn = ReturnKeyOrValue(last, configManageCollection.ReturnKeyValue);
                    break;
                case CmbManagingCollectionActionType.Minimum:
                    elementToReturn = ReturnMaxOrMin(true, configManageCollection, keyValueCollection);
                    break;
                case CmbManagingCollectionActionType.Maximum:
                    elementToReturn = ReturnMaxOrMin(false, configManageCollection, keyValueCollection);
                    break;
                case CmbManagingCollectionActionType.Count:
                    // The count is taken after deduplication, so "a;a" counts 1 when UniqueType is
                    // Element.
                    elementToReturn = keyValueCollection.Length.ToString(CultureInfo.InvariantCulture);
                    break;
                case CmbManagingCollectionActionType.Sum:
                {
                    var validNumbers = GetValidNumbers(configManageCollection, keyValueCollection);

                    // An empty string, not "0", signals that no entry parsed as a number.
                    elementToReturn = !validNumbers.Any() ? string.Empty : validNumbers.Sum().ToString(CultureInfo.InvariantCulture);
                    break;
                }
                case CmbManagingCollectionActionType.Average:
                {
                    var validNumbers = GetValidNumbers(configManageCollection, keyValueCollection);
                    // The average is rounded to two decimals, e.g. 1, 2 and 2 give 1.67.
                    elementToReturn = !validNumbers.Any() ? string.Empty : Math.Round(validNumbers.Average(), 2).ToString(CultureInfo.InvariantCulture);
                    break;
                }
                default:
                    elementToReturn = string.Empty;
                    break;
            }

            return elementToReturn;
        }

        /// <summary>
        /// For ValueKey a pair is rebuilt in its "value**key" input form, but when both sides are
        /// equal the single text is returned so a plain "a" does not become "a**a". Any other enum
        /// value not tested below also falls through to the combined form.
        /// </summary>
        private string ReturnKeyOrValue(KeyValuePair<string, string> keyValuePair, CmbManagingCollectionKeyValue returnKeyValue)
        {
            if (returnKeyValue == CmbManagingCollectionKeyValue.ValueKey && string.Equals(keyValuePair.Value, keyValuePair.Key))
            {
                return keyValuePair.Key;
            }

            if (returnKeyValue == CmbManagingCollectionKeyValue.Key)
                return keyValuePair.Key;

            if (returnKeyValue == CmbManagingCollectionKeyValue.Value)
                return keyValuePair.Value;

            return (keyValuePair.Value + "**" + keyValuePair.Key);
        }

        /// <summary>
        /// Results are keyed by array position, and unparsable entries are stored as NaN rather
        /// than skipped, so a key here is always an index into allKeyValues. OperateOnKeyValue Key
        /// reads the key; every other setting reads the value.
        /// </summary>
        private Dictionary<int, double> GetNumbersFromCollection(KeyValuePair<string, string>[] allKeyValues, CmbManagingCollectionKeyValue operateOnKeyValue)
        {
            var indexValue = new Dictionary<int, double>();
            if (allKeyValues == null)
                return indexValue;
            for (var i = 0; i < allKeyValues.Length; i++)
            {
                var element = allKeyValues[i];
                double validNumber;
                if (double.TryParse(operateOnKeyValue == CmbManagingCollectionKeyValue.Key ? element.Key : element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out validNumber))
                {
                    indexValue[i] = validNumber;
                }
                else
                {
                    indexValue[i] = double.NaN;
                }
            }
            return indexValue;
        }

        private double[] GetValidNumbers(ManageCollectionElement configManageCollection, KeyValuePair<string, string>[] keyValueCollection)
        {
            return GetNumbersFromCollection(keyValueCollection, configManageCollection.OperateOnKeyValue).Where(a => !Double.IsNaN(a.Value)).Select(a => a.Value).ToArray();
        }

        private string ReturnMaxOrMin(bool isMin, ManageCollectionElement config, KeyValuePair<string, string>[] keyValueCollection)
        {
            var indexValues = GetNumbersFromCollection(keyValueCollection, config.OperateOnKeyValue);
            
            // An empty string is returned when no entry parses as a number.
            if (keyValueCollection == null || indexValues == null || !indexValues.Any() || indexValues.All(a => Double.IsNaN(a.Value)))
            {
                return string.Empty;
            }

            var keyValueList = indexValues.Where(a => !double.IsNaN(a.Value)).ToArray();

            double GetMinOrMax(IEnumerable<double> list)
            {
                if (isMin)
                {
                    return list.Min();
                }
                else
                {
                    return list.Max();
                }
            }
            
            var desiredValue = GetMinOrMax(keyValueList.Select(a => a.Value));

            // Ties resolve to the lowest index: values 5, 2, 2 with isMin give index 1, and that
            // original pair is then formatted.
            var indexContainingTheElement = keyValueList.FirstOrDefault(a => desiredValue.Equals(a.Value)).Key;

            return ReturnKeyOrValue(keyValueCollection[indexContainingTheElement], config.ReturnKeyValue);

        }

        /// <summary>
        /// Only text with exactly one "**" becomes a distinct pair, the part before it being the
        /// value and the part after it the key, so "3**x" has value "3" and key "x". Text such as
        /// "a**b**c" splits into three parts and is kept whole as both key and value; null becomes
        /// a pair of empty strings.
        /// </summary>
        private KeyValuePair<string, string> GetKeyValue(string element, out bool isValueKey)
        {
            isValueKey = false;
            if (element == null)
                return new KeyValuePair<string, string>(string.Empty, string.Empty);
            var provideKeyValue = element.Split(new string[] { "**" }, StringSplitOptions.None);
            if (provideKeyValue.Length == 2)
            {
                isValueKey = true;
                return new KeyValuePair<string, string>(provideKeyValue[1], provideKeyValue[0]);
            }
            return new KeyValuePair<string, string>(element, element);
        }
    }
}
