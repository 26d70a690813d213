/*
 * Resolves a path expression from a button's configuration against a TravelData booking file by
 * reflection, and stores the resulting text as a named variable. The constructor first settles
 * which booking file to read. It reloads the file through the current terminal connection when
 * asked to, or when filed fare details are missing, and writes the file back to the caller through
 * its ref parameter. Process then substitutes variables into the expression and hands it to
 * GetValue. GetValue walks properties, dotted paths, indexed items, per-item selectors and '#'
 * formats recursively, and Format and IsSimpleType decide how the final values become text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using SmartButtonsCommon;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;

namespace SmartButtons.ProcessingLogic
{
    public class BookingFileBrowser
    {
        /// <summary>
        /// Matches a selector such as "Items(Name)": group 1 is the collection property and group 2
        /// is the path read from each item.
        /// </summary>
        private const string SelectPropPattern = @"^(\w*)\((.*)\)$";
        /// <summary>
        /// Matches an indexed item such as "Items[1].Name": group 1 is the property, group 2 the
        /// index digits, and the optional group 3 the path read from that one item.
        /// </summary>
        private const string CollectionItemByIndexPattern = @"^(\w*)\[(\d+)\](?:\.(.+))?$";

        private readonly SmartButtons.Models.ButtonConfig _config;
        private readonly SmartButtons.Models.ConfigContainer _configContainer;
        private readonly BookingFile _bookingFile;

        public BookingFileBrowser()
        {
        }

        public BookingFileBrowser(SmartButtons.Models.ButtonConfig config, SmartButtons.Models.ConfigContainer configContainer, ref BookingFile bookingFile)
        {
            _config = config;
            _configContainer = configContainer;

            // A missing attribute, or one that is not "true" or "false", leaves its flag false,
            // and keys are matched case-insensitively.
            KeyValuePair<string, string>? refreshBookingFile = configContainer.CustomAttributes?.FirstOrDefault(a => a.Key.Equals("RefreshBookingFile", StringComparison.OrdinalIgnoreCase));
            KeyValuePair<string, string>? loadFiledFares = configContainer.CustomAttributes?.FirstOrDefault(a => a.Key.Equals("LoadFiledFaresDetails", StringComparison.OrdinalIgnoreCase));
            bool.TryParse(refreshBookingFile.HasValue ? refreshBookingFile.Value.Value : null, out bool refresh);
            bool.TryParse(loadFiledFares.HasValue ? loadFiledFares.Value.Value : null, out bool loadFiledFaresDetails);

            // A missing viewer, file or fare list leaves this null, which rules out every detailed
            // reload below.
            int[] allFaresNumbers = UIHelper.Instance.CurrentPnrViewerControl?.BookingFile?.FiledFares?.Select(a => a.Number)?.ToArray();
            // A null file or RefreshBookingFile=true forces a fresh load; filed fare details are
            // requested only when LoadFiledFaresDetails is set and the viewer lists at least one
            // fare.
            if (bookingFile == null || refresh)
            {
                bookingFile = loadFiledFaresDetails && allFaresNumbers != null && allFaresNumbers.Any() ? UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.RetrieveCurrentBookingFile(new Collection<int>(allFaresNumbers))
                                                                                                        : PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
            }
            else
            {
                // A file passed in is kept unless the viewer lists fares and some fare lacks its
                // fare construction; in that case the file is reloaded with those fare numbers.
                if (allFaresNumbers != null && allFaresNumbers.Any() && !HasFiledFareDetails(bookingFile))
                {
                    bookingFile = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.RetrieveCurrentBookingFile(new Collection<int>(allFaresNumbers));
                }
            }

            _bookingFile = bookingFile;
        }

        /// <summary>
        /// True only when the file holds data and every fare of every filed fare has a non-empty
        /// FareConstruction; a file with data but no filed fares also counts, since All is true on
        /// an empty sequence.
        /// </summary>
        internal static bool HasFiledFareDetails(BookingFile bookingFile)
        {
            if (!bookingFile.BookingFileContainsNoData)
            {
                return bookingFile.FiledFares.All(a => a.Fares.All(f => !string.IsNullOrEmpty(f.FareConstruction)));
            }

            return false;
        }

        /// <summary>
        /// Returns true when there is nothing to resolve or when the value was stored, and false
        /// only when the lookup threw and the error was shown.
        /// </summary>
        internal bool Process()
        {
            if (string.IsNullOrWhiteSpace(_configContainer.Name))
            {
                return true;
            }

            if (_bookingFile == null || _bookingFile.BookingFileContainsNoData)
            {
                return true;
            }

            // Check for [[my variable]] and [xPath variable]
            string pattern = @"(\[\[(.*?)\]\])|(\[([a-z|A-Z].*?)\])";
            // Example: with variable idx holding 2, "Items[[idx]].Name" matches "[[idx]]", which
            // is resolved as "[idx]" and rewrapped, giving "Items[2].Name"; numeric indexes such
            // as "[0]" don't start with a letter, so they are left for GetValue.
            string valuesForProcessing = _configContainer.Value;
            if (Regex.IsMatch(valuesForProcessing, pattern))
            {
                foreach (Match matchPattern in Regex.Matches(valuesForProcessing, pattern))
                {
                    if (matchPattern.Success)
                    {
                        string valueInsert = _config.InsertVariableFunct(matchPattern.Value.Replace("[[", "[").Replace("]]", "]"), false, false);
                        if (matchPattern.Value.StartsWith("[["))    // Value is from variable with square brackets
                        {
                            valueInsert = "[" + valueInsert + "]";
                        }

                        valuesForProcessing = valuesForProcessing.Replace(matchPattern.Value, valueInsert);
                    }
                }
            }

            try
            {
                string propertyValue = GetPropertyValue(_bookingFile, valuesForProcessing);
                _config.VariableVsdValue[_configContainer.Name] = propertyValue;
                return true;
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message", new System.Collections.Generic.List<string> { "Finding data in TravelData BookingFile object (by 'xPath') failed.", CommonHelper.GetFullMessage(ex) }, MessageBoxImage.Exclamation);
                return false;
            }
        }

        public string GetPropertyValue(object src, string propName)
        {
            object value = GetValue(src, propName);
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// isCollectionValue makes a collection property come back as the collection itself rather
        /// than as joined text, and format carries a '#' format into nested calls.
        /// </summary>
        public object GetValue(object src, string propName, bool isCollectionValue = false, string format = null)
        {
            if (src == null)
            {
                throw new ArgumentException("Value cannot be null.", nameof(src));
            }

            if (propName == null)
            {
                throw new ArgumentException("Value cannot be null.", nameof(propName));
            }

            // Only the part before '#' is checked for dots, so "A.B#dd.MM" splits into "A" and
            // "B#dd.MM" and the format travels with the last step; paths matching the selector or
            // index pattern are parsed below instead.
            string pathPart = propName.Split('#')[0];
            if (pathPart.Contains(".") && !Regex.IsMatch(propName, SelectPropPattern) && !Regex.IsMatch(propName, CollectionItemByIndexPattern))
            {
                string[] nestedProperties = propName.Split(new[] { '.' }, 2);
                object firstPartValue = GetValue(src, nestedProperties[0], isCollectionValue: true);
                // A trailing Count or Length on a collection returns the number of items as text
                // instead of being looked up as a property.
                if (firstPartValue != null && SmartButtons.Classes.Helper.IsEnumerableType(firstPartValue.GetType()) && nestedProperties.Length > 1 && (nestedProperties[1] == "Count" || nestedProperties[1] == "Length"))
                {
                    int? number = (firstPartValue as IEnumerable)?.Cast<object>().Count();
                    return number.ToString();
                }

                object obj = GetValue(src, nestedProperties[0]);
                return GetValue(obj, nestedProperties[1], format: format);
            }

            // The last '#' splits name from format: "Date#dd.MM" gives name "Date" and format
            // "dd.MM". When the name part holds '(', the format belongs to a selector and stays
            // there for the per-item calls.
            Match getFormatMatch = Regex.Match(propName, "(.+)#([^)]*)");
            string propFormat = format ?? string.Empty;
            if (getFormatMatch.Success)
            {
                string newProp = getFormatMatch.Groups[1].Value;
                if (!newProp.Contains("("))
                {
                    propName = newProp;
                    propFormat = getFormatMatch.Groups[2].Value;
                }
            }

            Match selectPropMatch = Regex.Match(propName, SelectPropPattern);
            string propertySelect = string.Empty;
            if (selectPropMatch.Success)
            {
                propertySelect = selectPropMatch.Groups[2].Value;
                propName = selectPropMatch.Groups[1].Value;
            }

            Match indexMatch = Regex.Match(propName, CollectionItemByIndexPattern);
            int collectionItemIndex = -1;
            if (indexMatch.Success)
            {
                propName = indexMatch.Groups[1].Value;
                if (!int.TryParse(indexMatch.Groups[2].Value, out collectionItemIndex) || collectionItemIndex < 0)
                {
                    throw new Exception("Collection '" + propName + "' index cannot be parsed or is less than zero");
                }

                if (indexMatch.Groups[3].Success)
                {
                    propertySelect = indexMatch.Groups[3].Value;
                }
            }

            Type objType = src.GetType();
            PropertyInfo prop = objType.GetProperty(propName);
            // A string source, or an empty name such as an empty selector, yields the source
            // itself, which ends the recursion.
            if (objType == typeof(string) || string.IsNullOrEmpty(propName))
            {
                return src;
            }

            if (prop == null)
            {
                throw new Exception($"Property '{propName}' not found in object of type '{src.GetType()}'");
            }

            object propValue = prop.GetValue(src, null);

            object[] propValueAsArray = null;
            if (propValue != null && SmartButtons.Classes.Helper.IsEnumerableType(propValue.GetType()))
            {
                if (isCollectionValue)
                {
                    return propValue;
                }

                propValueAsArray = (propValue as IEnumerable)?.Cast<object>().ToArray();
            }

            // An index on an empty or non-collection value gives an empty string; only an index
            // past the end of a filled collection throws.
            if (collectionItemIndex > -1)
            {
                if (propValueAsArray == null || propValueAsArray.Length == 0)
                {
                    return string.Empty;
                }

                if (collectionItemIndex >= propValueAsArray.Length)
                {
                    throw new Exception($"Collection '{prop.Name}' cannot be access by index '{collectionItemIndex}' - index is out of range");
                }
            }

            // The first item decides how the whole collection is rendered.
            var item = propValueAsArray?.FirstOrDefault();
            if (item != null)
            {
                // Simple items are converted directly, so [1, 2, 3] gives "1;2;3", or "2" for
                // index 1; no format is applied to them.
                if (IsSimpleType(item.GetType()))
                {
                    if (collectionItemIndex >= 0)
                    {
                        return propValueAsArray.ToArray()[collectionItemIndex].ToString();
                    }

                    return string.Join(";", propValueAsArray.Select(a => a.ToString()));
                }
                else
                {
                    // With an index and no selector, that item's ToString is returned; with a
                    // selector, the path is read from that item using the outer format. Without an
                    // index, every item is resolved and the results are joined with ';'.
                    if (collectionItemIndex >= 0)
                    {
                        if (string.IsNullOrEmpty(propertySelect))
                        {
                            return propValueAsArray.ToArray()[collectionItemIndex].ToString();
                        }

                        return GetValue(propValueAsArray.ToArray()[collectionItemIndex], propertySelect, format: propFormat);
                    }

                    return string.Join(";", propValueAsArray.Select(a => GetValue(a, propertySelect)));
                }
            }
            else
            {
                // A collection whose first item is null is formatted as a whole, and an empty
                // collection gives null, which GetPropertyValue turns into an empty string.
                return (propValueAsArray == null || propValueAsArray.ToArray().Any()) ? Format(propValue, propFormat) : null;
            }
        }

        /// <summary>
        /// A blank format returns the value unchanged, even null. With a format, null becomes an
        /// empty string, and only dates, time spans, floating-point and decimal values use the
        /// format; other values fall back to ToString.
        /// </summary>
        private static object Format(object prop, string format)
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                return prop;
            }

            if (prop == null)
            {
                return string.Empty;
            }

            switch (prop)
            {
                case DateTime dt:
                    return dt.ToString(format);
                case TimeSpan ts:
                    return ts.ToString(format);
                case double d:
                    return d.ToString(format);
                case float f:
                    return f.ToString(format);
                case decimal dec:
                    return dec.ToString(format);
                default:
                    return prop.ToString();
            }
        }

        internal static bool IsSimpleType(Type type)
        {
            return
                type.IsPrimitive ||
                new Type[] {
                    typeof(string),
                    typeof(decimal),
                    typeof(DateTime),
                    typeof(DateTimeOffset),
                    typeof(TimeSpan),
                    typeof(Guid)
                }.Contains(type) ||
                type.IsEnum ||
                Convert.GetTypeCode(type) != TypeCode.Object ||
                (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && IsSimpleType(type.GetGenericArguments()[0]));
        }
    }
}
