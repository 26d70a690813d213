/*
 * Serializes FieldBehaviour and FieldBehaviourWrapper objects to and from XML text, and supplies
 * the option lists and control-type mappings a designer uses to build field behaviour rules. At
 * run time, EvaluateConditions reads current values from controls that implement
 * IControlBehaviorChanged and tests each WhenCondition with EvaluateWhenConditionOperator. It
 * joins the results into a boolean expression that DataTable.Compute evaluates. SetControlState
 * applies a FieldBehaviourAction to a WPF element. GetVariableListFromText pulls variable names
 * out of an XML script. The two static serializer fields are created lazily and then shared by the
 * matching to-string and from-string methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using SmartButtonsCommon;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Classes
{
    public static class DynamicFieldsHelper
    {
        /// <summary>
        /// Built on the first call to either wrapper method and reused afterwards. A serializer
        /// built with XmlAttributeOverrides gets no framework caching, so building a new one on
        /// every call would create a new serialization assembly each time.
        /// </summary>
        private static XmlSerializer _fieldBehaviourWrapperSerializer;
        /// <summary>
        /// Separate cache for a bare FieldBehaviour root, because a serializer handles only the
        /// root type it was built for.
        /// </summary>
        private static XmlSerializer _fieldBehaviourSerializer;

        /// <summary>
        /// Writes indented XML with no declaration. The matching reader is
        /// ConvertStringToFieldBehaviourWrapper, which uses the same cached serializer and mapping.
        /// </summary>
        public static string ConvertFieldBehaviourWrapperToString(FieldBehaviourWrapper fieldBehaviourWrapper)
        {
            var attribs = new XmlAttributes();
            var overAttribElem = new XmlElementAttribute
            {
                ElementName = "WhenCondition",
                Type = typeof(WhenCondition)
            };
            attribs.XmlElements.Add(overAttribElem);

            var overrides = new XmlAttributeOverrides();
            // Maps FieldBehaviour.Conditions to elements named WhenCondition of type
            // WhenCondition. The override applies wherever FieldBehaviour appears, including
            // inside the wrapper.
            overrides.Add(typeof(FieldBehaviour), "Conditions", attribs);

            // The overrides built above only matter on the first call. Once the field is set,
            // later calls skip constructing the serializer and ignore them.
            var serializer = _fieldBehaviourWrapperSerializer ?? (_fieldBehaviourWrapperSerializer = new XmlSerializer(typeof(FieldBehaviourWrapper), overrides));

            var settings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true
            };
            using (var textWriter = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(textWriter, settings))
            {
                // An empty namespace set stops the serializer from adding its default xsi and xsd
                // namespace declarations to the root element.
                var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                serializer.Serialize(xmlWriter, fieldBehaviourWrapper, ns);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Reads text produced by ConvertFieldBehaviourWrapperToString. Malformed XML makes
        /// XmlSerializer throw InvalidOperationException, and a null string makes StringReader
        /// throw ArgumentNullException.
        /// </summary>
        public static FieldBehaviourWrapper ConvertStringToFieldBehaviourWrapper(string xmlString)
        {
            var attribs = new XmlAttributes();
            var overAttribElem = new XmlElementAttribute
            {
                ElementName = "WhenCondition",
                Type = typeof(WhenCondition)
            };
            attribs.XmlElements.Add(overAttribElem);

            var overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(FieldBehaviour), "Conditions", attribs);

            var serializer = _fieldBehaviourWrapperSerializer ?? (_fieldBehaviourWrapperSerializer = new XmlSerializer(typeof(FieldBehaviourWrapper), overrides));

            using (var stringReader = new StringReader(xmlString))
            {
                return (FieldBehaviourWrapper)serializer.Deserialize(stringReader);
            }
        }

        /// <summary>
        /// Same output format as the wrapper method, but the root is a single FieldBehaviour and it
        /// uses the second cached serializer.
        /// </summary>
        public static string ConvertFieldBehaviourToString(FieldBehaviour fieldBehaviour)
        {
            var attribs = new XmlAttributes();
            var overAttribElem = new XmlElementAttribute
            {
                ElementName = "WhenCondition",
                Type = typeof(WhenCondition)
            };
            attribs.XmlElements.Add(overAttribElem);

            var overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(FieldBehaviour), "Conditions", attribs);

            var serializer = _fieldBehaviourSerializer ?? (_fieldBehaviourSerializer = new XmlSerializer(typeof(FieldBehaviour), overrides));

            var settings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true
            };

            using (var textWriter = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(textWriter, settings))
            {
                var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                serializer.Serialize(xmlWriter, fieldBehaviour, ns);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Inverse of ConvertFieldBehaviourToString. It shares that method's cached serializer and
        /// has the same failure behaviour on bad or null input as the wrapper reader.
        /// </summary>
        public static FieldBehaviour ConvertStringToFieldBehaviour(string xmlString)
        {
            var attribs = new XmlAttributes();
            var overAttribElem = new XmlElementAttribute
            {
                ElementName = "WhenCondition",
                Type = typeof(WhenCondition)
            };
            attribs.XmlElements.Add(overAttribElem);

            var overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(FieldBehaviour), "Conditions", attribs);

            var serializer = _fieldBehaviourSerializer ?? (_fieldBehaviourSerializer = new XmlSerializer(typeof(FieldBehaviour), overrides));

            using (var stringReader = new StringReader(xmlString))
            {
                return (FieldBehaviour)serializer.Deserialize(stringReader);
            }
        }

        /// <summary>
        /// Enum.GetNames returns the action names ordered by their underlying values, not by name.
        /// </summary>
        public static List<string> GetActionsList()
        {
            return Enum.GetNames(typeof(FieldBehaviourAction)).ToList();
        }

        /// <summary>
        /// ComboBox conditions can test either the Comment or the Element property, while every
        /// other field type offers only Value.
        /// </summary>
        public static List<string> GetFieldProperty(EnumFieldType fieldType)
        {
            return fieldType == EnumFieldType.ComboBox
                ? new List<string> { EnumFieldProperty.Comment.ToString(), EnumFieldProperty.Element.ToString() }
                : new List<string> { EnumFieldProperty.Value.ToString() };
        }

        /// <summary>
        /// A checkbox can only be compared with Equals. All other types get every FieldOperatorType
        /// name.
        /// </summary>
        public static List<string> GetFieldOperators(EnumFieldType fieldType)
        {
            return fieldType == EnumFieldType.CheckBox
                ? new List<string> { FieldOperatorType.Equals.ToString() }
                : Enum.GetNames(typeof(FieldOperatorType)).ToList();
        }

        /// <summary>
        /// With isAll false, Blank is left out of the list. In EvaluateConditions, a Blank operator
        /// on an ungrouped condition or a group opener adds no joining operator.
        /// </summary>
        public static List<string> GetConditionOperators(bool isAll)
        {
            return isAll
                ? Enum.GetNames(typeof(ConditionOperatorType)).ToList()
                : Enum.GetNames(typeof(ConditionOperatorType)).Where(s => !s.Equals(ConditionOperatorType.Blank.ToString())).ToList();
        }

        /// <summary>
        /// Matches on the runtime class's simple name. A subclass or renamed control therefore
        /// falls through to NotApplicable; for example, a TextBoxUC instance gives TextBox.
        /// </summary>
        public static EnumFieldType GetFieldType(DesignerPropertiesControlBase control)
        {
            switch (control.GetType().Name)
            {
                case "TextBoxUC":
                    return EnumFieldType.TextBox;
                case "ComboBoxUC":
                    return EnumFieldType.ComboBox;
                case "CheckBoxUC":
                    return EnumFieldType.CheckBox;
                case "DatePickerUC":
                    return EnumFieldType.DatePicker;
                case "CheckListBUC":
                    return EnumFieldType.CheckListBox;
                case "Variable":
                    return EnumFieldType.Variable;
                case "ImageUC":
                    return EnumFieldType.Image;
                case "GroupBoxUC":
                    return EnumFieldType.GroupBox;
                case "TextBlockUC":
                    return EnumFieldType.TextBlock;
                default:
                    return EnumFieldType.NotApplicable;
            }
        }

        /// <summary>
        /// Same mapping as GetFieldType, except that ImageUC, GroupBoxUC and TextBlockUC return
        /// NotApplicable. Those controls cannot be the source field of a WhenCondition.
        /// </summary>
        public static EnumFieldType GetAllowedFieldTypeForWhenCondition(DesignerPropertiesControlBase control)
        {
            switch (control.GetType().Name)
            {
                case "TextBoxUC":
                    return EnumFieldType.TextBox;
                case "ComboBoxUC":
                    return EnumFieldType.ComboBox;
                case "CheckBoxUC":
                    return EnumFieldType.CheckBox;
                case "DatePickerUC":
                    return EnumFieldType.DatePicker;
                case "CheckListBUC":
                    return EnumFieldType.CheckListBox;
                case "Variable":
                    return EnumFieldType.Variable;
                default:
                    return EnumFieldType.NotApplicable;
            }
        }

        /// <summary>
        /// Visible and Hide swap, and Enable gives Disable. Every other value, Disable included,
        /// gives Enable.
        /// </summary>
        public static FieldBehaviourAction GetInverseBehaviourAction(FieldBehaviourAction action)
        {
            switch (action)
            {
                case FieldBehaviourAction.Visible:
                    return FieldBehaviourAction.Hide;
                case FieldBehaviourAction.Hide:
                    return FieldBehaviourAction.Visible;
                case FieldBehaviourAction.Enable:
                    return FieldBehaviourAction.Disable;
                default:
                    return FieldBehaviourAction.Enable;
            }
        }

        /// <summary>
        /// Builds a text expression from per-condition True/False results and evaluates it with
        /// DataTable.Compute. Every ConditionOperatorType name other than Blank must therefore be
        /// an operator that DataTable expression syntax accepts. Conditions with the same GroupName
        /// in a row are wrapped in parentheses.
        /// </summary>
        public static bool EvaluateConditions(List<WhenCondition> conditions, List<IControlBehaviorChanged> controls)
        {
            // Name of the group whose parenthesis is currently open. It is only meaningful while
            // hasGroup is true.
            var str = string.Empty;
            var hasGroup = false;
            var conditionStringValue = new StringBuilder();

            for (var i = 0; i < conditions.Count; i++)
            {
                var whenCondition = conditions[i];
                // Finds the control by a case-insensitive name match and an exact field type
                // match. When no control matches, the null-conditional gives null, which is then
                // treated as an empty string.
                var currentValue = controls.FirstOrDefault(f => string.Equals(f.VariableName, whenCondition.FieldName, StringComparison.OrdinalIgnoreCase) && f.FieldType == whenCondition.FieldType)?.GetValue(whenCondition.FieldProperty);
                string condString;
                if (whenCondition.FieldType == EnumFieldType.DatePicker)
                {
                    // A dd/MM/yyyy condition value is replaced in place with the date's tick count
                    // as text. The WhenCondition object itself is changed, so later evaluations
                    // see the tick string, which fails this parse and is left as it is.
                    if (DateTime.TryParseExact(whenCondition.Value, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTimeValue))
                    {
                        whenCondition.Value = dateTimeValue.Date.Ticks.ToString();
                    }
                }

                if (currentValue == null)
                {
                    currentValue = string.Empty;
                }

                // bool.ToString yields True or False, which the DataTable expression parser reads
                // as boolean literals.
                condString = EvaluateWhenConditionOperator(whenCondition, currentValue).ToString();
                if (!string.IsNullOrEmpty(whenCondition.GroupName))
                {
                    // First condition of a group: add its joining operator unless it is Blank,
                    // then open the parenthesis.
                    if (!hasGroup)
                    {
                        if (whenCondition.ConditionOperator != ConditionOperatorType.Blank)
                        {
                            conditionStringValue.AppendLine($" {whenCondition.ConditionOperator} ");
                        }

                        conditionStringValue.AppendLine(" ( ");
                        conditionStringValue.AppendLine(" " + condString + " ");
                        str = whenCondition.GroupName;
                        hasGroup = true;

                        // A group that starts on the last condition has nothing after it, so it is
                        // closed here.
                        if (i == conditions.Count - 1)
                        {
                            conditionStringValue.AppendLine(" ) ");
                            hasGroup = false;
                            str = string.Empty;
                        }
                    }
                    else
                    {
                        // Same group continues, so the operator and the result are appended inside
                        // the open parenthesis. The group is closed only when the end of the list
                        // is reached.
                        if (string.Equals(str, whenCondition.GroupName, StringComparison.OrdinalIgnoreCase))
                        {
                            conditionStringValue.AppendLine($" {whenCondition.ConditionOperator} ");
                            conditionStringValue.AppendLine(" " + condString + " ");
                            if (i + 1 == conditions.Count)
                            {
                                conditionStringValue.AppendLine(" ) ");
                            }
                        }
                        else
                        {
                            // A different group name closes the previous group and joins the new
                            // group with this condition's operator.
                            hasGroup = false;
                            conditionStringValue.AppendLine(" ) ");
                            conditionStringValue.AppendLine($" {whenCondition.ConditionOperator} ");
                            // If more conditions follow, the new group stays open. On the last
                            // condition, it opens and closes around this single result.
                            if (i + 1 < conditions.Count)
                            {
                                str = whenCondition.GroupName;
                                hasGroup = true;
                                conditionStringValue.AppendLine(" ( ");
                                conditionStringValue.AppendLine(" " + condString + " ");
                            }
                            else
                            {
                                conditionStringValue.AppendLine(" ( ");
                                conditionStringValue.AppendLine(" " + condString + " ");
                                conditionStringValue.AppendLine(" ) ");
                            }
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(whenCondition.GroupName))
                    {
                        // An ungrouped condition after a group closes that group first. For
                        // example, A (Blank, group g), B (op1, group g) and C (op2, no group) give
                        // "( A op1 B ) op2 C", with each letter replaced by True or False.
                        if (hasGroup)
                        {
                            hasGroup = false;
                            conditionStringValue.AppendLine(" ) ");
                        }

                        if (whenCondition.ConditionOperator != ConditionOperatorType.Blank)
                        {
                            conditionStringValue.AppendLine($" {whenCondition.ConditionOperator} ");
                        }

                        conditionStringValue.AppendLine(" " + condString + " ");
                    }
                }
            }

            // Compute with an empty filter evaluates the expression on its own. A malformed
            // expression makes it throw, and the result is cast straight to bool.
            var table = new DataTable();
            return (bool)table.Compute(conditionStringValue.ToString(), "");
        }

        /// <summary>
        /// value is never null when called from EvaluateConditions. Contains, StartsWith and
        /// EndsWith are case-sensitive, while Equals and NotEquals ignore case.
        /// </summary>
        private static bool EvaluateWhenConditionOperator(WhenCondition condition, string value)
        {
            var conditionValue = condition.Value;

            switch (condition.FieldOperator)
            {
                case FieldOperatorType.Contains:
                    return value.Contains(conditionValue);
                case FieldOperatorType.EndsWith:
                    return value.EndsWith(conditionValue);
                case FieldOperatorType.Equals:
                    return value.Equals(conditionValue, StringComparison.OrdinalIgnoreCase);
                case FieldOperatorType.IsBiggerThan:
                    // The numeric operators parse both sides with the current culture. If either
                    // side is not a number, the result is false, so for example 5 vs "abc" is
                    // false for both IsBiggerThan and IsSmallerThan.
                    if (!double.TryParse(conditionValue, out double conditionBiggerThan))
                        return false;
                    if (!double.TryParse(value, out double currentValueBiggerThan))
                        return false;

                    return currentValueBiggerThan > conditionBiggerThan;

                case FieldOperatorType.IsBiggerThanOrEqualTo:
                    if (!double.TryParse(conditionValue, out double conditionBigerThan))
                        return false;
                    if (!double.TryParse(value, out double currentValueBiggerThan1))
                        return false;
                    return currentValueBiggerThan1 >= conditionBigerThan;
                case FieldOperatorType.IsSmallerThan:
                    if (!double.TryParse(conditionValue, out double conditionSmallerThan))
                        return false;
                    if (!double.TryParse(value, out double currentValueSmallerThan))
                        return false;
                    return currentValueSmallerThan < conditionSmallerThan;
                case FieldOperatorType.IsSmallerThanOrEqualTo:
                    if (!double.TryParse(conditionValue, out double conditionespmallerThan))
                        return false;
                    if (!double.TryParse(value, out double currentValueSmallerThan1))
                        return false;
                    return currentValueSmallerThan1 <= conditionespmallerThan;
                // IsEmpty is also true when the control was not found, since a missing value
                // becomes an empty string.
                case FieldOperatorType.IsEmpty:
                    return string.IsNullOrEmpty(value);
                case FieldOperatorType.IsNotEmpty:
                    return !string.IsNullOrEmpty(value);
                case FieldOperatorType.NotContains:
                    return !value.Contains(conditionValue);
                case FieldOperatorType.NotEquals:
                    return !value.Equals(conditionValue, StringComparison.OrdinalIgnoreCase);
                case FieldOperatorType.StartsWith:
                    return value.StartsWith(conditionValue);
                // The condition value is the regex pattern. An invalid pattern makes Regex.IsMatch
                // throw ArgumentException.
                case FieldOperatorType.IsRegexMatch:
                    return Regex.IsMatch(value, conditionValue);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a boxed FieldBehaviourAction is acted on, and any other argument is ignored. The
        /// value is converted to text and parsed back into action.
        /// </summary>
        internal static void SetControlState(FrameworkElement control, object args)
        {
            if (!(args is FieldBehaviourAction))
                return;
            Enum.TryParse(args.ToString(), out FieldBehaviourAction action);

            if (action == FieldBehaviourAction.Disable)
            {
                control.IsEnabled = false;
                return;
            }

            if (action == FieldBehaviourAction.Enable)
            {
                control.IsEnabled = true;
                return;
            }

            if (action == FieldBehaviourAction.Hide)
            {
                // Hidden keeps the element's layout space reserved, unlike Collapsed.
                control.Visibility = Visibility.Hidden;
                return;
            }

            if (action == FieldBehaviourAction.Visible)
            {
                control.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Returns the VarName attributes of Variable elements that are direct children of the
        /// converted root, in document order. Empty or missing names are skipped and duplicates are
        /// kept.
        /// </summary>
        internal static List<string> GetVariableListFromText(string text)
        {
            var res = new List<string>();

            XElement doc;
            try
            {
                var serializedDoc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities while
                // it parses the script.
                serializedDoc.XmlResolver = null;

                serializedDoc.LoadXml(text);
                doc = Helper.ConvertToXElement(serializedDoc);
            }
            catch (Exception ex)
            {
                // On a parse failure, the user sees a warning with the full exception message, and
                // an empty list is returned instead of throwing.
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message",
                    new List<string>
                    {
                        "Current XML script have syntax errors. Variables list cannot be loaded.",
                        CommonHelper.GetFullMessage(ex)
                    }, MessageBoxImage.Warning);
                return res;
            }

            foreach (var element in doc.Elements("Variable"))
            {
                var name = element.Attribute("VarName")?.Value;
                if (!string.IsNullOrEmpty(name))
                {
                    res.Add(name);
                }
            }

            return res;
        }
    }
}
