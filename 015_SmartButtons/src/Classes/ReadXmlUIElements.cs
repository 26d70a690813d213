/*
 * Builds WPF dialog controls, file-operation settings and loop settings from elements of a
 * button's XML configuration. Every control reader returns a ConfigContainer that carries the
 * control, a type tag, the variable name where one is read, and the X/Y position. Text that may
 * hold variables goes through the ButtonConfig's InsertVariableFunct. In custom-GUI mode most
 * readers keep the raw text and the substituted text together as an InputVariable pair on the
 * control. When a ButtonConfig with a DialogGrid and a non-negative index are given, several
 * readers also place a question label in column 0 and the control in column 1 of that grid row.
 * Delimited item lists are split on commas and semicolons, and each entry is split again on "**"
 * into key and value parts, which ReadItemPart later selects from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.Controls;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.Rules;
using SmartButtons.ViewModels;
using ValidationRule = SmartButtons.Models.ValidationRule;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Stateless: every member is static and there are no fields, so the readers share nothing and
    /// can be called in any order or repeatedly for the same element.
    /// </summary>
    public static class ReadXmlUIElements
    {
        /// <summary>
        /// Reads the file operation.
        /// </summary>
        /// <param name="xFileOperation">The x file operation.</param>
        /// <returns></returns>
        internal static ConfigContainer ReadFileOperation(XElement xFileOperation)
        {
            // Mode is the only required input. A missing attribute passes null to TryParse, which
            // fails, so the method returns null instead of a container. Enum.TryParse is
            // case-sensitive here and also succeeds for a plain integer string, even one that
            // matches no named member.
            if (!Enum.TryParse(xFileOperation.Attribute("Mode")?.Value, out FileOperationMode mode))
            {
                // Callers get null for an absent or unparseable Mode and must check for it before
                // reading FileOperation.
                return null;
            }
            // VarName stays null when the attribute is absent. FilePath is read from a child
            // element below, while every other setting is an attribute.
            FileOperationData operation = new FileOperationData
            {
                Mode = mode,
                VarName = xFileOperation.Attribute("VarName")?.Value
            };
            // Overwrite, optional.
            if (bool.TryParse(xFileOperation.Attribute("Overwrite")?.Value, out bool overwrite))
            {
                // Overwrite keeps the FileOperationData default when the attribute is missing or
                // is not a boolean. bool.TryParse ignores case and surrounding spaces, so " True "
                // also counts.
                operation.Overwrite = overwrite;
            }
            // Source
            operation.Source = xFileOperation.Attribute("Source")?.Value;
            // FilePath
            operation.FilePath = xFileOperation.Element("FilePath")?.Value;
            // StringToCollection
            if (bool.TryParse(xFileOperation.Attribute("StringToCollection")?.Value, out bool stc))
            {
                // StringToCollection and CollectionToString are independent optional flags.
                // Nothing here stops both from being set to true at once.
                operation.StringToCollection = stc;
            }
            // CollectionToString
            if (bool.TryParse(xFileOperation.Attribute("CollectionToString")?.Value, out bool cts))
            {
                operation.CollectionToString = cts;
            }
            // The "FileOperation" type tag tells this container apart from the control containers
            // built below; it carries FileOperation and has no UIControl or Coordinates.
            return new ConfigContainer { FileOperation = operation, Type = "FileOperation" };
        }

        /// <summary>
        /// Reads the for each XML. To be used inside ForEach data structure.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <returns></returns>
        internal static ConfigContainer ReadForEachXml(XElement ele)
        {
            // EasyMode is read from the Action child, not from the ForEach element itself. When
            // there is no Action child, the null-conditional yields null and easyMode stays false.
            XAttribute easyModeAttr = ele.Element("Action")?.AttributeIC("EasyMode");
            bool easyMode = false;
            if (easyModeAttr != null && bool.TryParse(easyModeAttr.Value, out bool easyModeValue))
            {
                easyMode = easyModeValue;
            }
            // The ForStatement child is optional; without it the template stays null and only the
            // elements list is filled in.
            XElement forStatement = ele.Element("ForStatement");
            ForStatementTemplate forStatementTemplate = null;
            if (forStatement != null)
            {
                XAttribute startNumberAttr = forStatement.AttributeIC("StartNumber");
                XAttribute endNumberAttr = forStatement.AttributeIC("EndNumber");
                XAttribute stepAttr = forStatement.AttributeIC("Step");
                // StartNumber and EndNumber must both be present, or the whole ForStatement is
                // dropped. Their values are stored as raw strings and are not parsed or
                // range-checked here.
                if (startNumberAttr != null && endNumberAttr != null)
                {
                    if (stepAttr != null)
                    {
                        int.TryParse(stepAttr.Value, out _);
                    }
                    // Step is optional and stays null when absent. Its text is stored as written,
                    // even when it is not an integer.
                    forStatementTemplate = new ForStatementTemplate
                    {
                        StartNumber = startNumberAttr.Value,
                        EndNumber = endNumberAttr.Value,
                        Step = stepAttr?.Value
                    };
                }
            }
            // Attribute can be inside "Element" or "Attribute"
            XElement elementsListEle = ele.Element("ElementsList");
            XAttribute elementsListAttr = ele.AttributeIC("ElementsList");
            // The ElementsList child element wins over the ElementsList attribute. With neither,
            // the list is an empty string rather than null, so later splitting never sees null.
            string elementsListVal = elementsListEle != null ? elementsListEle.Value : elementsListAttr != null ? elementsListAttr.Value : string.Empty;
            // ActionXElements holds the direct child elements of Action, left unparsed, and is
            // null when there is no Action child.
            return new ConfigContainer
            {
                Type = "ForEach",
                ForEachEle = new ForEachElements
                {
                    ActionXElements = ele.Element("Action")?.Elements().ToList(),
                    ElementsString = elementsListVal,
                    EasyMode = easyMode,
                    ForStatement = forStatementTemplate
                }
            };
        }

        /// <summary>
        /// Adds to grid.
        /// </summary>
        /// <param name="winGrid">The win grid.</param>
        /// <param name="index">The index.</param>
        /// <param name="control">The control.</param>
        /// <param name="question">The question.</param>
        private static void AddToGrid(Grid winGrid, int index, Control control, string question)
        {
            // Placement is skipped when there is no grid or the index is negative. -1 is the
            // default index of the optional-argument readers in this class.
            if (winGrid != null && index > -1)
            {
                control.VerticalAlignment = VerticalAlignment.Center;
                control.HorizontalAlignment = HorizontalAlignment.Left;

                // The label is always the question followed by a colon, so an empty question still
                // shows ":".
                var lbl = new TextBlock
                {
                    Text = question + ":",
                    Margin = new Thickness(0, 3, 3, 5),
                    VerticalAlignment = VerticalAlignment.Center
                };

                // The label goes in column 0 and the control in column 1 of the same row. WPF
                // clamps a row or column that the grid does not define to its last one, so the
                // grid needs two columns and enough rows for the index.
                Grid.SetColumn(lbl, 0);
                Grid.SetRow(lbl, index);

                Grid.SetColumn(control, 1);
                Grid.SetRow(control, index);

                // Adding the control as a grid child requires that it has no other visual parent
                // yet; WPF throws otherwise.
                winGrid.Children.Add(lbl);
                winGrid.Children.Add(control);
            }
        }

        /// <summary>
        /// Reads the check combo box XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="index">The index.</param>
        /// <param name="config">The config.</param>
        /// <returns></returns>
        internal static ConfigContainer ReadCheckComboBoxXml(XElement ele, int index, ButtonConfig config)
        {
            // config must be non-null here because DialogGrid is read directly. A null grid only
            // skips the placement step.
            var winGrid = config.DialogGrid;
            // Width goes through Convert.ToInt32, so text such as "120.5" or "auto" throws a
            // FormatException. An absent Width gives 0, which the initializer below turns into a
            // maximum width of 200.
            int width = ele.AttributeIC("Width") != null ? Convert.ToInt32(ele.AttributeIC("Width").Value.Trim()) : 0;
            // A tooltip made only of whitespace is treated as absent and becomes null.
            string toolTip = ele.AttributeIC("ToolTip") != null && !string.IsNullOrWhiteSpace(ele.AttributeIC("ToolTip").Value) ? ele.AttributeIC("ToolTip").Value : null;
            bool selectDefaultAll = ele.AttributeToBool("SelectDefaultAll");
            string question = ele.AttributeIC("Question") != null ? ele.AttributeIC("Question").Value : string.Empty;
            string attrValue = ele.AttributeIC("VarName") != null ? ele.AttributeIC("VarName").Value : string.Empty;
            // MaxWidth_P caps the control's width: Width="150" gives 150, and no Width gives 200.
            var checkBoxControl = new CheckCB
            {
                ToolTip = string.IsNullOrWhiteSpace(toolTip) ? null : toolTip,
                MaxWidth_P = width != 0 ? width : 200,
                Margin = new Thickness(3, 3, 0, 3)
            };
            // Attribute can be inside "Element" or "Attribute"
            string items = string.IsNullOrEmpty(ele.Value) ? string.Empty : config.InsertVariableFunct?.Invoke(ele.Value) ?? ele.Value;
            if (!string.IsNullOrEmpty(items))
            {
                // Entries are split on commas and semicolons with empty pieces dropped, then line
                // breaks are removed and spaces trimmed. For example "A;\r\n B,,C" yields the
                // items A, B and C.
                items.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(a => checkBoxControl.AddItem(a.Replace("\n", "").Replace("\r", "").Trim()));
            }
            if (!string.IsNullOrEmpty(items) & selectDefaultAll ==true)
            {
                // With SelectDefaultAll, the same cleaned entries are also added as selected, so
                // every item starts checked. The list is split and cleaned a second time rather
                // than reused.
                items.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(a => checkBoxControl.AddSelectedItems_P(a.Replace("\n", "").Replace("\r", "").Trim()));
            }
            // Placement uses the shared helper, so this control gets the same label-and-control
            // row layout as the other dialog readers.
            AddToGrid(winGrid, index, checkBoxControl, question);
            
            // InNewTab carries the SelectDefaultAll flag. Value keeps the trimmed element text
            // from before substitution. No TabIndex attribute is read here, so TabIndex is the
            // control's default.
            return new ConfigContainer
            {
                InNewTab = selectDefaultAll,
                Value = ele.Value.Trim(),
                Name = attrValue,
                Question = question,
                Type = "CheckComboBox",
                UIControl = checkBoxControl,
                Coordinates = GetCoordinates(ele),
                TabIndex = checkBoxControl.TabIndex
            };
        }

        /// <summary>
        /// Reads the check box XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="buttonConfig">The button configuration.</param>
        /// <param name="customGui"></param>
        /// <returns></returns>
        internal static ConfigContainer ReadCheckBoxXml(XElement ele, ButtonConfig buttonConfig, bool customGui = false)
        {
            // Every attribute falls back to an empty string, so later string calls never see null.
            string variableName = ele.AttributeIC("VarName")?.Value ?? string.Empty;
            string label = ele.AttributeIC("Label")?.Value ?? string.Empty;
            // Only to be used when has variables.
            string originalLabelValue = string.Empty;
            string originalCheckValue = string.Empty;
            // The unsubstituted label is kept only in custom GUI, and only when the label is a
            // variable, so that it can be paired with the substituted text below.
            if (customGui && label.IsVariable())
            {
                originalLabelValue = label;
            }
            // buttonConfig and its InsertVariableFunct must be non-null, because the delegate is
            // invoked directly here. The label is substituted in every mode, not only in custom
            // GUI.
            label = buttonConfig.InsertVariableFunct(label);
            string toolTip = ele.AttributeIC("ToolTip")?.Value ?? string.Empty;
            bool isChecked = false;
            // IsSelected is optional; when it is absent, the box starts unchecked.
            var isSelected = ele.AttributeIC("IsSelected");
            if (isSelected != null )
            {
                string val = isSelected.Value.Trim();
                // Only a trimmed value wrapped in square brackets is substituted. For example,
                // "[Flag]" is replaced by whatever InsertVariableFunct returns, and that result
                // must read "true" or "false" to set the box.
                if (val.StartsWith("[") && val.EndsWith("]"))
                {
                    originalCheckValue = val;
                    val = buttonConfig.InsertVariableFunct(val);
                }
                // bool.TryParse writes false on failure, so unparseable text or an unresolved
                // variable leaves the box unchecked.
                bool.TryParse(val, out isChecked);
            }
            MyCheckbox checkBox = new MyCheckbox
            {
                Content = label,
                ToolTip = string.IsNullOrWhiteSpace(toolTip) ? null : toolTip,
                IsChecked = isChecked,
                VariableName = variableName
            };
            // Both raw/substituted pairs are stored only in custom GUI. The check pair records the
            // parsed boolean, not the substituted string.
            if (customGui)
            {
                if(!string.IsNullOrEmpty(originalCheckValue))
                    checkBox.InputVariableCheck = new KeyValuePair<string, bool>(originalCheckValue,isChecked);
                if (!string.IsNullOrEmpty(originalLabelValue))
                    checkBox.InputVariableLabel = new KeyValuePair<string, string>(originalLabelValue,label);
            }
            // TabIndex is read in every mode for checkboxes; a missing or non-integer value gives
            // 0.
            int.TryParse(ele.AttributeIC("TabIndex")?.Value, out int tabIndex);
            checkBox.TabIndex = tabIndex;
            // Checkboxes have a fixed height of 25 and no margin, whatever the mode.
            checkBox.Height = 25;
            checkBox.Margin = new Thickness(0, 0, 0, 0);
            // Checkboxes get no question label and are not added to any grid by this method; the
            // container carries their Coordinates instead.
            return new ConfigContainer
            {
                Name = variableName,
                UIControl = checkBox,
                Coordinates = GetCoordinates(ele),
                Type = "CheckBox",
                TabIndex = checkBox.TabIndex,
            };
        }

        /// <summary>
        /// Reads the text box XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="index">The index.</param>
        /// <param name="config">The config.</param>
        /// <param name="customGui"></param>
        /// <returns></returns>
        internal static ConfigContainer ReadTextBoxXml(XElement ele, int index=-1, ButtonConfig config = null, bool customGui = false)
        {
            // config is optional. Without it there is no grid, no placement and no variable
            // substitution; the default text is used as read.
            Grid winGrid = config?.DialogGrid;
            string toolTip = ele.AttributeIC("ToolTip") != null ? ele.AttributeIC("ToolTip").Value : string.Empty;
            string defaultValue;
            // Two parallel lists are filled. rules holds the IRule objects that are attached to
            // the text box, and validationRulesList holds plain ValidationRule records for the
            // container. Each recognised validation adds one entry to each list.
            List<IRule> rules = new List<IRule>();
            List<ValidationRule> validationRulesList = new List<ValidationRule>();
            // Child elements switch the reader to the structured form. The default text then comes
            // only from a DefaultValue child, and both the element's own text and its Text
            // attribute are ignored.
            if (ele.HasElements)
            {
                //Retrieve default value
                defaultValue = ele.ElementIC("DefaultValue")?.Value;
                // ValidationRules is optional; a text box with only a DefaultValue child has no
                // rules.
                XElement validations = ele.Element("ValidationRules");

                if (validations != null)
                {
                    // Descendants visits every nested element, not just direct children, so rules
                    // nested deeper are still picked up. Element names that the switch does not
                    // list are skipped without error.
                    foreach (var validation in validations.Descendants())
                    {
                        string validationType = validation.Name.LocalName;
                        // Each rule's error message is read from its own ErrorMessage attribute
                        // and is stored on both the rule object and the record.
                        string errorMessage = validation.AttributeValueIc("ErrorMessage");
                        switch (validationType)
                        {
                            case "MinLength":
                                // int.TryParse writes 0 on failure, so a non-integer MinLength is
                                // still added, as a minimum of 0.
                                int.TryParse(validation.Value, out int minLength);
                                MinRule minRule = new MinRule(minLength, errorMessage);
                                rules.Add(minRule);
                                ValidationRule minValidationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    NumValue = minLength,
                                    Type = TextBoxValidationType.MinLength
                                };
                                validationRulesList.Add(minValidationRule);
                                break;
                            case "MaxLength":
                                // The same applies to MaxLength: unparseable text is added as a
                                // maximum of 0 rather than being dropped.
                                int.TryParse(validation.Value, out int maxLength);
                                MaxRule maxRule = new MaxRule(maxLength, errorMessage);
                                rules.Add(maxRule);
                                ValidationRule maxValidationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    NumValue = maxLength,
                                    Type = TextBoxValidationType.MaxLength
                                };
                                validationRulesList.Add(maxValidationRule);
                                break;
                            // Require, NumericOnly, AlphaNumericOnly and AlphabeticalOnly carry
                            // only an error message and read no value from the element text.
                            case "Require":
                                RequireRule requireRule = new RequireRule(errorMessage);
                                rules.Add(requireRule);
                                ValidationRule requireValidationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    Type = TextBoxValidationType.Require
                                };
                                validationRulesList.Add(requireValidationRule);
                                break;
                            case "NumericOnly":
                                NumericOnly numericOnlyRule = new NumericOnly(errorMessage);
                                rules.Add(numericOnlyRule);
                                ValidationRule numericValidationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    Type = TextBoxValidationType.NumericOnly
                                };
                                validationRulesList.Add(numericValidationRule);
                                break;
                            case "AlphaNumericOnly":
                                AlphaNumericOnly alphaNumericOnlyRule = new AlphaNumericOnly(errorMessage);
                                rules.Add(alphaNumericOnlyRule);
                                ValidationRule validationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    Type = TextBoxValidationType.AlphaNumericOnly
                                };
                                validationRulesList.Add(validationRule);
                                break;
                            case "MaxNumberValue":
                                // Number limits are parsed with en-GB culture and
                                // NumberStyles.Any, so "1,234.5" reads as 1234.5. Unlike the
                                // length rules, a value that fails to parse drops the rule
                                // entirely.
                                if (double.TryParse(validation.Value, NumberStyles.Any,
                                        CultureInfo.GetCultureInfo("en-GB"), out double maxValue))
                                {
                                    MaxNumberValue maxNumberValueRule = new MaxNumberValue(maxValue, errorMessage);
                                    rules.Add(maxNumberValueRule);
                                    // The record stores the limit cut to an int, so 99.9 becomes
                                    // 99, while the MaxNumberValue rule object keeps the full
                                    // double.
                                    ValidationRule maxNumberValidationRule = new ValidationRule
                                    {
                                        ErrorMessage = errorMessage,
                                        NumValue = (int)maxValue,
                                        Type = TextBoxValidationType.MaxNumberValue
                                    };
                                    validationRulesList.Add(maxNumberValidationRule);
                                }
                                break;
                            case "MinNumberValue":
                                if (double.TryParse(validation.Value, NumberStyles.Any,
                                        CultureInfo.GetCultureInfo("en-GB"), out double minValue))
                                {
                                    MinNumberValue minNumberValueRule = new MinNumberValue(minValue, errorMessage);
                                    rules.Add(minNumberValueRule);
                                    // The minimum record is cut the same way toward zero: -0.5
                                    // becomes 0 and 2.7 becomes 2, while the rule keeps the exact
                                    // value.
                                    ValidationRule minNumberValidationRule = new ValidationRule
                                    {
                                        ErrorMessage = errorMessage,
                                        NumValue = (int)minValue,
                                        Type = TextBoxValidationType.MinNumberValue
                                    };
                                    validationRulesList.Add(minNumberValidationRule);
                                }
                                break;
                            case "AlphabeticalOnly":
                                AlphabeticalOnly alphabeticalOnlyRule =
                                    new AlphabeticalOnly(errorMessage);
                                rules.Add(alphabeticalOnlyRule);
                                ValidationRule alphabeticalValidationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    Type = TextBoxValidationType.AlphabeticalOnly
                                };
                                validationRulesList.Add(alphabeticalValidationRule);
                                break;
                            case "RegEx":
                                // The pattern is stored verbatim, untrimmed, in both the rule and
                                // the record's TextValue; this method does not check that it is a
                                // valid expression.
                                string regEx = validation.Value;
                                RegExRule regExRule = new RegExRule(regEx, errorMessage);
                                rules.Add(regExRule);
                                ValidationRule regexValidationRule = new ValidationRule
                                {
                                    ErrorMessage = errorMessage,
                                    TextValue = regEx,
                                    Type = TextBoxValidationType.RegularExpression
                                };
                                validationRulesList.Add(regexValidationRule);
                                break;
                        }
                    }
                }
            }
            else
            {
                // Without child elements, the element text is the default value, and the Text
                // attribute is used only when that text is empty.
                defaultValue = ele.Value;
                if (string.IsNullOrEmpty(defaultValue))
                {
                    defaultValue = ele.AttributeIC("Text") != null ? ele.AttributeIC("Text").Value : string.Empty;
                }
            }
            // Read other parameters.
            string question = ele.AttributeIC("Question") != null ? ele.AttributeIC("Question").Value : string.Empty;
            // Width goes through Convert.ToInt32, so non-integer text throws. An absent Width
            // gives 0, which becomes the default width of 80 below.
            int width = ele.AttributeIC("Width") != null ? Convert.ToInt32(ele.AttributeIC("Width").Value.Trim()) : 0;
            string attrValue = ele.AttributeIC("VarName") != null ? ele.AttributeIC("VarName").Value : string.Empty;
            string watermarkRd = ele.AttributeIC("Watermark") != null ? ele.AttributeIC("Watermark").Value : string.Empty;
            // The text shown is the default value after variable substitution when a config is
            // present. The height is fixed at 25.
            var validatedTextBox = new ValidatedTextBox
            {
                WatermarkContent = string.IsNullOrEmpty(watermarkRd) ? null : watermarkRd,
                ToolTip = string.IsNullOrEmpty(toolTip) ? null : toolTip,
                Text = config?.InsertVariableFunct(defaultValue) ?? defaultValue,
                Width = width != 0 ? width : 80,
                Height = 25,
                Margin = new Thickness(3, 3, 0, 3),
                IsCustomView = customGui,
                VariableName = attrValue,
            };
            // originalValue is the unsubstituted default. In custom GUI, a default that is a
            // variable is paired with the text it produced and stored as InputVariable.
            string originalValue = defaultValue;
            if (customGui && originalValue.IsVariable())
            {
                validatedTextBox.InputVariable = new KeyValuePair<string, string>(originalValue, validatedTextBox.Text);
            }
            // Only the custom GUI reads TabIndex (0 when missing) and removes the margin. The
            // dialog form keeps the default tab order and the 3-pixel margins.
            if (customGui)
            {
                int.TryParse(ele.AttributeIC("TabIndex")?.Value, out int tabIndex);
                validatedTextBox.TabIndex = tabIndex;
                validatedTextBox.Margin = new Thickness(0);
            }
            // Rules are attached after the text is set, in the order the validations appeared in
            // the XML.
            rules.ForEach(a => validatedTextBox.Rules.Add(a));
            // This is the same row layout as AddToGrid: the label in column 0, the text box in
            // column 1, both at the given row.
            if (winGrid != null && index > -1)
            {
                validatedTextBox.VerticalAlignment = VerticalAlignment.Center;
                validatedTextBox.HorizontalAlignment = HorizontalAlignment.Left;
                // autosize it's set on runtime
                var lbl = new TextBlock
                {
                    Text = question + ":",
                    Margin = new Thickness(0, 3, 3, 5),
                    VerticalAlignment = VerticalAlignment.Center
                };

                Grid.SetColumn(lbl, 0);
                Grid.SetRow(lbl, index);

                Grid.SetColumn(validatedTextBox, 1);
                Grid.SetRow(validatedTextBox, index);

                winGrid.Children.Add(lbl);
                winGrid.Children.Add(validatedTextBox);
            }

            // Rules in the container are the plain records, not the IRule objects attached to the
            // control. TabIndex mirrors the control, so it is 0 in custom GUI when no attribute
            // was given.
            return new ConfigContainer
            {
                Name = attrValue,
                Question = question,
                Type = "TextBox",
                UIControl = validatedTextBox,
                Rules = validationRulesList,
                Coordinates = GetCoordinates(ele),
                TabIndex = validatedTextBox.TabIndex
            };

        }

        /// <summary>
        /// Reads the combo box XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="index">The index.</param>
        /// <param name="config">The config.</param>
        /// <param name="customGui">if set to <c>true</c> [custom GUI].</param>
        /// <returns></returns>
        internal static ConfigContainer ReadComboBoxXml(XElement ele, int index=-1, ButtonConfig config = null, bool customGui = false)
        {
            // Like the text box, the combo box works without a config; then no substitution or
            // grid placement happens.
            Grid winGrid = config?.DialogGrid;
            string toolTip = ele.AttributeIC("ToolTip")?.Value ?? string.Empty;
            string attrValue = ele.AttributeIC("VarName")?.Value ?? string.Empty;
            // Attribute can be inside "Element" or "Attribute"
            XElement elementsListEle = ele.Element("ElementsList");
            XAttribute elementsListAttr = ele.AttributeIC("ElementsList");
            // The ElementsList child element wins over the attribute, and neither present gives an
            // empty string.
            string elementsListVal = elementsListEle != null ? elementsListEle.Value : elementsListAttr != null ? elementsListAttr.Value : string.Empty;

            // IsEditable and IsFirstItemSelectionBlocked default to false and stay false when the
            // text is not a boolean.
            bool isEditable = false;
            if (ele.AttributeIC("IsEditable") != null)
            {
                bool.TryParse(ele.AttributeIC("IsEditable").Value, out isEditable);
            }
            bool isFirstItemSelectionBlocked = false;
            if (ele.AttributeIC("IsFirstItemSelectionBlocked") != null)
            {
                bool.TryParse(ele.AttributeIC("IsFirstItemSelectionBlocked").Value, out isFirstItemSelectionBlocked);
            }
            string question = ele.AttributeIC("Question") != null ? ele.AttributeIC("Question").Value : string.Empty;
            // SelectedItemIndex is one-based and defaults to 1; Convert.ToInt32 throws on
            // non-numeric text. The constructor below receives the zero-based form: 3 gives 2, and
            // 0 or a negative value gives 0.
            int selectedIndex = Convert.ToInt32(ele.AttributeIC("SelectedItemIndex")?.Value.Trim() ?? "1");
            // Display and Return both default to "ValueKey", the full entry text including any
            // "**" separator.
            string displayAttr = ele.AttributeIC("Display") != null ? ele.AttributeIC("Display").Value : "ValueKey";
            string returnValue = ele.AttributeIC("Return") != null ? ele.AttributeIC("Return").Value : "ValueKey";
            bool returnValueAsComment = ele.AttributeToBool("ReturnAsComment");
            bool onlyValuesInList = ele.AttributeToBool("OnlyValuesInList");
            double width = double.NaN;
            // Width accepts "auto" in any case. An absent Width, "auto", unparseable text or a
            // value below 1 all give NaN, which lets WPF size the box to its content.
            string widthStr = ele.AttributeIC("Width")?.Value.Trim() ?? "auto";
            if (!widthStr.Equals("auto", StringComparison.OrdinalIgnoreCase))
            {
                if (!double.TryParse(widthStr, out width) || width < 1)
                {
                    width = double.NaN;
                }
            }
            // ComboBoxItem children are read lazily and are enumerated once, when the items are
            // built below.
            var elements = ele.Elements("ComboBoxItem");
            // SelectedValuePath maps Return to a ComboBoxElements property: "Key" and "Value" map
            // directly, and anything else, including the default ValueKey, maps to "KeyValue".
            // OnlyValuesInList takes effect only when the box is editable.
            ComboBoxWithComment comboBox = new ComboBoxWithComment((selectedIndex > 0 ? selectedIndex - 1 : 0))
            {
                ToolTip = !string.IsNullOrEmpty(toolTip) ? toolTip : null,
                Margin = new Thickness(3, 3, 0, 3),
                IsEditable = isEditable,
                ErrorText = ele.AttributeIC("ValidationErrorMessage")?.Value,
                IsTextSearchEnabled = true,
                Width = width,
                Height = 25,
                SelectedValuePath = returnValue.Equals("Key", StringComparison.OrdinalIgnoreCase) ? "Key" : returnValue.Equals("Value", StringComparison.OrdinalIgnoreCase) ? "Value" : "KeyValue",
                IsFirstItemSelectionBlocked = isFirstItemSelectionBlocked,
                IsCustomView = customGui,
                ReturnValue = returnValue,
                DisplayValue = displayAttr,
                DisplayMemberPath = "ItemTextBlock",
                OnlyValuesInList = isEditable && onlyValuesInList,
                VariableName = attrValue,
            };
            // Text search uses the same ItemTextBlock property that is displayed, so typed text
            // matches the visible item text.
            TextSearch.SetTextPath(comboBox, "ItemTextBlock");
            if (customGui)
            {
                // In custom GUI, TabIndex is read (0 when missing) and the margin is removed; the
                // dialog form keeps the default tab order and 3-pixel margins.
                int.TryParse(ele.AttributeIC("TabIndex")?.Value, out int tabIndex);
                comboBox.TabIndex = tabIndex;
                comboBox.Margin = new Thickness(0);
            }
            ObservableCollection<ComboBoxElements> itemsSource = new ObservableCollection<ComboBoxElements>();
            //elements
            foreach (XElement element in elements)
            {
                // Explicit ComboBoxItem children come first, each with an optional trimmed
                // comment. Their text is substituted when a config is present.
                string comment = element.AttributeIC("comment") != null ? element.AttributeIC("comment").Value.Trim() : string.Empty;
                string value = config?.InsertVariableFunct(element.Value) ?? element.Value;
                itemsSource.Add(new ComboBoxElements(value, comment));
            }
            //elementsListVal
            if (!string.IsNullOrEmpty(elementsListVal))
            {
                // The raw list is kept so that, in custom GUI, a list containing variables is
                // stored beside its substituted text.
                string originalValue = elementsListVal;
                elementsListVal = config?.InsertVariableFunct(elementsListVal) ?? elementsListVal;
                if (customGui && originalValue.HasVariableInString())
                {
                    comboBox.InputVariable = new KeyValuePair<string, string>(originalValue, elementsListVal);
                }
                // A list that substitutes to an empty string adds nothing. Otherwise its parsed
                // items are appended after any ComboBoxItem children, in list order.
                if(!string.IsNullOrEmpty(elementsListVal))
                    GetComboBoxItemsSource(elementsListVal, displayAttr, returnValue, returnValueAsComment).ForEach(i => itemsSource.Add(i));
            }
            // The items source is assigned once, after both sources have been merged, so the
            // constructor's initial index applies to the combined list.
            comboBox.ItemsSource = itemsSource;
            if (winGrid != null && index > -1)
            {
                comboBox.VerticalAlignment = VerticalAlignment.Center;
                comboBox.HorizontalAlignment = HorizontalAlignment.Left;
                var lbl = new TextBlock
                {
                    Text = question + ":",
                    Margin = new Thickness(0, 3, 3, 5),
                    VerticalAlignment = VerticalAlignment.Center
                };

                Grid.SetColumn(lbl, 0);
                Grid.SetRow(lbl, index);

                Grid.SetColumn(comboBox, 1);
                Grid.SetRow(comboBox, index);

                winGrid.Children.Add(lbl);
                winGrid.Children.Add(comboBox);
            }

            // Width in the container is 100 for automatic width and otherwise the parsed width cut
            // to an int, so 150.7 gives 150. SelectedIndex is stored one-based as read, and
            // ElementsList holds the substituted text.
            return new ConfigContainer
            {
                Name = attrValue,
                Question = question,
                Type = "ComboBox",
                Width = double.IsNaN(width) ? 100 : (int)width,
                UIControl = comboBox,
                IsFirstItemSelectionBlocked = isFirstItemSelectionBlocked,
                Coordinates = GetCoordinates(ele),
                CustomAttributes = new Dictionary<string, string>
                {
                    { "SelectedIndex", selectedIndex.ToString()},
                    { "ElementsList", elementsListVal},
                    { "ReturnValueAsComment", returnValueAsComment.ToString()},
                },
                TabIndex = comboBox.TabIndex
            };
        }

        /// <summary>
        /// Gets the combo box items source.
        /// </summary>
        /// <param name="elementsString">The elements string.</param>
        /// <param name="displayAttr">The display attribute.</param>
        /// <param name="returnAttr">The return attribute.</param>
        /// <param name="mapComment">if set to <c>true</c> [return one as comment].</param>
        /// <returns></returns>
        internal static List<ComboBoxElements> GetComboBoxItemsSource(string elementsString, string displayAttr, string returnAttr, bool mapComment)
        {
            // A new list is built on every call, so the items can be added to any collection
            // without being shared between controls.
            List<ComboBoxElements> itemsSource = new List<ComboBoxElements>();
            // Entries are split on commas and semicolons, and each entry is split on "**". For
            // "A**Apple;B", the first entry gives key A, value Apple and ValueKey "A**Apple"; the
            // second gives key B, with the value copied from the key.
            var elements = elementsString.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(i =>
            {
                string[] result = i.Split(new[] { "**" }, StringSplitOptions.RemoveEmptyEntries);
                // An entry made only of "**" splits into nothing and gets empty parts, which the
                // Where clause removes along with whitespace-only entries. Text after a second
                // "**" is ignored, so "A**B**C" gives key A and value B.
                return result.Length == 0
                    ? new { ValueKey = string.Empty, Key = string.Empty, Value = string.Empty }
                    : new { ValueKey = i, Key = result[0], Value = result.Length > 1 ? result[1] : result[0] };
            }).Where(a => !string.IsNullOrWhiteSpace(a.ValueKey)).ToArray();
            foreach(var element in elements)
            {
                //Element is [abc]**** format.
                string key = element.Key;
                string value = element.Value;
                string valueKey = element.ValueKey;
                // Display selects the text the user sees: the key, the value, or for any other
                // setting the full ValueKey text.
                string display = displayAttr.Equals("Key", StringComparison.OrdinalIgnoreCase) ? key : displayAttr.Equals("Value", StringComparison.OrdinalIgnoreCase) ? value : valueKey;
                var item = new ComboBoxElements
                {
                    ItemTextBlock = display,
                    Value = value,
                    Key = key,
                    KeyValue = valueKey
                };
                // With mapComment, the comment shows the same part that Return names: key, value
                // or the full ValueKey. A Return setting other than these three leaves the comment
                // unset.
                if (mapComment)
                {
                    // Based on the return, map the opposite as comemnt
                    if (returnAttr.Equals("Key", StringComparison.OrdinalIgnoreCase))
                        item.ItemCommentTextBlock = key;
                    if (returnAttr.Equals("Value", StringComparison.OrdinalIgnoreCase))
                        item.ItemCommentTextBlock = value;
                    if (returnAttr.Equals("ValueKey", StringComparison.OrdinalIgnoreCase))
                        item.ItemCommentTextBlock = valueKey;
                }
                // Items keep the order in which they appeared in the list; duplicates are not
                // merged.
                itemsSource.Add(item);
            }
            return itemsSource;
        }

        /// <summary>
        /// Reads the date picker XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="index">The index.</param>
        /// <param name="config">The config.</param>
        /// <param name="customGui">if set to <c>true</c> [custom GUI].</param>
        /// <returns></returns>
        internal static ConfigContainer ReadDatePickerXml(XElement ele, int index = -1, ButtonConfig config = null, bool customGui = false)
        {
            // Like the other readers with optional arguments, this one works without a config. In
            // that case the input-value parse below receives null instead of substituted text.
            Grid winGrid = config?.DialogGrid;

            string toolTip = ele.AttributeIC("ToolTip") != null ? ele.AttributeIC("ToolTip").Value : string.Empty;
            string attrValue = ele.AttributeIC("VarName") != null ? ele.AttributeIC("VarName").Value : string.Empty;
            string language = ele.AttributeIC("Language") != null ? ele.AttributeIC("Language").Value : string.Empty;
            string inputDateLanguage = ele.AttributeIC("InputDateLanguage") != null ? ele.AttributeIC("InputDateLanguage").Value : string.Empty;
            // Width goes through Convert.ToInt32, so non-integer text throws. An absent Width
            // gives 0, which becomes a width of 100.
            int width = ele.AttributeIC("Width") != null ? Convert.ToInt32(ele.AttributeIC("Width").Value.Trim()) : 0;
            string question = ele.AttributeIC("Question") != null ? ele.AttributeIC("Question").Value : string.Empty;
            string toStringFormat = ele.AttributeIC("DateFormat") != null ? ele.AttributeIC("DateFormat").Value.Trim() : string.Empty;
            string inputDateFormat = ele.AttributeIC("InputDateFormat") != null ? ele.AttributeIC("InputDateFormat").Value.Trim() : string.Empty;
            // NullAsDefault asks for an empty picker, but the input-value and AddDays steps below
            // can still assign a date.
            bool isNullDefault = ele.AttributeToBool("NullAsDefault");
            // An absent FixedDate becomes an empty string, which is what the date helper receives.
            string fixedDateAttr = ele.AttributeIC("FixedDate")?.Value ?? string.Empty;

            //try to parse the fixed date
            DateTime? fixedDate = string.IsNullOrEmpty(inputDateFormat)
                //try to parse with us format
                ? Helper.ParseCustomDate(fixedDateAttr, "en-US", "dd/MM/yyyy")
                //parse with the provided information
                : Helper.ParseCustomDate(fixedDateAttr, inputDateLanguage, inputDateFormat); 

             // Try to retrieve dynamic value if any.
            int addDays = ele.AttributeIC("AddDays") != null ? Convert.ToInt32(ele.AttributeIC("AddDays").Value.Trim()) : 0;
            // The starting date is none when NullAsDefault is set, otherwise the fixed date or,
            // failing that, the current date and time. AddDays was read above with
            // Convert.ToInt32, so non-integer text there throws.
            DateTime? date = null;
            if (!isNullDefault)
            {
                date = fixedDate ?? DateTime.Now;
            }
            // The input value comes from the element text, or else from the trimmed
            // InputDateVariable attribute.
            string inputValue = !string.IsNullOrEmpty(ele.Value) ? ele.Value : ele.AttributeIC("InputDateVariable") != null ? ele.AttributeIC("InputDateVariable").Value.Trim() : string.Empty;
            // Only the custom GUI uses the input value. It is substituted and parsed with the
            // input language and format, a failed parse falls back to now, and the result replaces
            // the fixed date and overrides NullAsDefault.
            if (!string.IsNullOrEmpty(inputValue) & customGui)
            {
                date = Helper.ParseCustomDate(config?.InsertVariableFunct(inputValue), inputDateLanguage, inputDateFormat) ?? DateTime.Now;
            }
            if (addDays != 0)
            {
                // A non-zero AddDays shifts the chosen date, or today when there is none, so it
                // also overrides NullAsDefault. For example, NullAsDefault="true" with AddDays="7"
                // starts a week from now.
                date = date?.AddDays(addDays) ?? DateTime.Now.AddDays(addDays);
            }
            // Language selects the display culture, falling back to the current UI culture.
            // CultureInfo.GetCultureInfo throws CultureNotFoundException for an unknown name.
            CultureInfo cultureInfo = string.IsNullOrEmpty(language) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(language);
            // The picker's template formats the date with this culture's short date pattern. The
            // DateFormat attribute is not passed to the style; it is only stored as
            // ToStringFormat.
            var datepickerStyle = CreateDatePickerStyle(cultureInfo.DateTimeFormat.ShortDatePattern);
            // DatePickerCollection bundles the picker with every setting read, so the fixed date,
            // offset, languages and formats stay available beside the control.
            DatePickerCollection dpc = new DatePickerCollection
            {
                ToStringFormat = toStringFormat,
                Date = date,
                AddDays = addDays,
                IsNullDefault = isNullDefault,
                FixedDate = fixedDate,
                Language = language,
                InputDateLanguage = inputDateLanguage,
                InputDateTimeFormat = inputDateFormat,
                DatePickerControl = new MyDatePicker
                {
                    ToolTip = string.IsNullOrEmpty(toolTip) ? null : toolTip,
                    Width = width != 0 ? width : 100,
                    Height = 25,
                    Margin = new Thickness(5, 3, 0, 3),
                    SelectedDate = date,
                    Style = datepickerStyle,
                    SelectedDateFormat = DatePickerFormat.Short,
                    VariableName = attrValue
                }
            };
            // In custom GUI, TabIndex is read (0 when missing) and the margin is removed; the
            // dialog form keeps the default tab order and margins.
            if (customGui)
            {
                int.TryParse(ele.AttributeIC("TabIndex")?.Value, out int tabIndex);
                dpc.DatePickerControl.TabIndex = tabIndex;
                dpc.DatePickerControl.Margin = new Thickness(0);
            }
            dpc.DatePickerControl.VerticalAlignment = VerticalAlignment.Center;
            dpc.DatePickerControl.HorizontalAlignment = HorizontalAlignment.Left;
            // The picker's XAML language and its preferred keyboard input language are both set
            // from the same culture, so binding conversions and input follow the Language
            // attribute.
            dpc.DatePickerControl.Language = XmlLanguage.GetLanguage(cultureInfo.Name);
            InputLanguageManager.SetInputLanguage(dpc.DatePickerControl, cultureInfo);
            // Placement uses the same label-and-control row layout as the other dialog readers.
            if (winGrid != null && index > -1)
            {
                var lbl = new TextBlock
                {
                    Text = question + ":",
                    Margin = new Thickness(0, 3, 3, 5),
                    VerticalAlignment = VerticalAlignment.Center
                };

                Grid.SetColumn(lbl, 0);
                Grid.SetRow(lbl, index);

                Grid.SetColumn(dpc.DatePickerControl, 1);
                Grid.SetRow(dpc.DatePickerControl, index);

                winGrid.Children.Add(lbl);
                winGrid.Children.Add(dpc.DatePickerControl);
            }

            // UIControl is the DatePickerCollection, not the picker itself, while the grid holds
            // the picker. Value keeps the unsubstituted input text.
            return new ConfigContainer
            {
                Name = attrValue,
                Value = inputValue,
                Question = question,
                Type = "DatePicker",
                UIControl = dpc,
                Coordinates = GetCoordinates(ele),
                TabIndex = dpc.DatePickerControl.TabIndex
            };
        }

        /// <summary>
        /// Creates the date picker style.
        /// </summary>
        /// <param name="toStringFormat">To string format.</param>
        /// <returns></returns>
        private static Style CreateDatePickerStyle(string toStringFormat)
        {
            // FindResource searches the application resources and throws when the key is missing.
            // The "as" cast yields null only when the resource exists but is not a Style.
            var dropdownStyle = (Application.Current.FindResource("MyDatePickerStyle") as Style);
            // A new Style is built for every picker because the template text depends on the date
            // pattern passed in.
            var DatePickerStyle = new Style(typeof(DatePicker));
            // set dropdown style
            if (dropdownStyle != null)
            {
                foreach (Setter setter in dropdownStyle.Setters)
                {
                    // Every setter except Template is taken over, so the themed appearance is kept
                    // while the template is replaced below. The setter objects are added as they
                    // are, not cloned.
                    if (setter.Property != Control.TemplateProperty)
                    {
                        DatePickerStyle.Setters.Add(setter);
                    }
                }
            }
            // The template keeps the DatePicker part names PART_Root, PART_Button, PART_TextBox
            // and PART_Popup, which the control finds by name. The Disabled state fades in
            // PART_DisabledVisual. The button uses MyDropDownButtonStyle as a static resource, so
            // that key must be resolvable from application resources.
            var dpTemplateStr =
                "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" TargetType=\"{x:Type DatePicker}\">\r\n                    <Border BorderThickness=\"{TemplateBinding BorderThickness}\"\r\n                Padding=\"{TemplateBinding Padding}\" Background=\"{TemplateBinding Background}\"\r\n                            BorderBrush=\"{TemplateBinding BorderBrush}\">\r\n                        <VisualStateManager.VisualStateGroups>\r\n                            <VisualStateGroup x:Name=\"CommonStates\">\r\n                                <VisualState x:Name=\"Normal\" />\r\n                                <VisualState x:Name=\"Disabled\">\r\n                                    <Storyboard>\r\n                                        <DoubleAnimation Duration=\"0\"\r\n                                   To=\"1\"\r\n                                   Storyboard.TargetProperty=\"Opacity\"\r\n                                   Storyboard.TargetName=\"PART_DisabledVisual\" />\r\n                                    </Storyboard>\r\n                                </VisualState>\r\n                            </VisualStateGroup>\r\n                        </VisualStateManager.VisualStateGroups>\r\n                        <Grid x:Name=\"PART_Root\"\r\n                HorizontalAlignment=\"{TemplateBinding HorizontalContentAlignment}\"\r\n                VerticalAlignment=\"{TemplateBinding VerticalContentAlignment}\">\r\n                            <Grid.ColumnDefinitions>\r\n                                <ColumnDefinition Width=\"*\" />\r\n                                <ColumnDefinition Width=\"Auto\" />\r\n                            </Grid.ColumnDefinitions>\r\n                            <Button x:Name=\"PART_Button\"\r\n                    Grid.Column=\"1\"\r\n                    Foreground=\"{TemplateBinding Foreground}\"\r\n                    Focusable=\"False\"\r\n                    HorizontalAlignment=\"Left\"\r\n                    Margin=\"3,0,3,0\"\r\n                    Grid.Row=\"0\"\r\n                    Style=\"{StaticResource MyDropDownButtonStyle}\"\r\n                    VerticalAlignment=\"Top\" />\r\n                            <DatePickerTextBox x:Name=\"PART_TextBox\"\r\n                               Grid.Column=\"0\"\r\n                               Foreground=\"{TemplateBinding Foreground}\"\r\n                               Focusable=\"{TemplateBinding Focusable}\"\r\n                               HorizontalContentAlignment=\"Stretch\"\r\n                               Grid.Row=\"0\" \r\n                               VerticalContentAlignment=\"Stretch\" \r\n                               Text=\"########\">\r\n                            </DatePickerTextBox>\r\n                            <Grid x:Name=\"PART_DisabledVisual\"\r\n                  Grid.ColumnSpan=\"2\"\r\n                  Grid.Column=\"0\"\r\n                  IsHitTestVisible=\"False\"\r\n                  Opacity=\"0\"\r\n                  Grid.Row=\"0\">\r\n                                <Grid.ColumnDefinitions>\r\n                                    <ColumnDefinition Width=\"*\" />\r\n                                    <ColumnDefinition Width=\"Auto\" />\r\n                                </Grid.ColumnDefinitions>\r\n                                <Rectangle Grid.Column=\"0\"\r\n                         Fill=\"#A5FFFFFF\"\r\n                         RadiusY=\"1\"\r\n                         Grid.Row=\"0\"\r\n                         RadiusX=\"1\" />\r\n                                <Rectangle Grid.Column=\"1\"\r\n                         Fill=\"#A5FFFFFF\"\r\n                         Height=\"18\"\r\n                         Margin=\"3,0,3,0\"\r\n                         RadiusY=\"1\"\r\n                         Grid.Row=\"0\"\r\n                         RadiusX=\"1\"\r\n                         Width=\"19\" />\r\n                                <Popup x:Name=\"PART_Popup\"\r\n                     AllowsTransparency=\"True\"\r\n                     Placement=\"Bottom\"\r\n                     PlacementTarget=\"{Binding ElementName=PART_TextBox}\"\r\n                     StaysOpen=\"False\" />\r\n                            </Grid>\r\n                        </Grid>\r\n                    </Border>\r\n                </ControlTemplate>";
            // The placeholder is swapped for a binding that formats SelectedDate with the given
            // pattern. Single quotes in the pattern are escaped for the markup extension.
            dpTemplateStr = dpTemplateStr.Replace("########", "{Binding Path=SelectedDate, StringFormat='" + toStringFormat.Replace("'", "\\'") + "', RelativeSource={RelativeSource AncestorType={x:Type DatePicker}}}");
            // XamlReader.Parse throws a XamlParseException if substituting the pattern produces
            // invalid markup.
            var template = XamlReader.Parse(dpTemplateStr);
            // The parsed template is added as the style's only Template setter, since any Template
            // setter from the resource style was skipped above.
            DatePickerStyle.Setters.Add(
                new Setter(Control.TemplateProperty,
                template)
            );
            return DatePickerStyle;
        }

        /// <summary>
        /// Reads the check list box XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="index">The index.</param>
        /// <param name="config">The config.</param>
        /// <param name="customGui">if set to <c>true</c> [custom GUI].</param>
        /// <returns></returns>
        internal static ConfigContainer ReadCheckListBoxXml(XElement ele, int index, ButtonConfig config, bool customGui = false)
        {
            // Any exception while reading or building the list is shown in a warning box and
            // turned into an empty ConfigContainer, so callers get no control instead of an
            // exception.
            try
            {
                Grid winGrid = config?.DialogGrid;
                double width = double.NaN;
                var widthAttr = ele.AttributeIC("Width");
                // An absent Width or "auto" leaves NaN. Any other value goes through TryParse,
                // which stores 0 on failure.
                if (widthAttr != null && !widthAttr.Value.Trim().Equals("auto", StringComparison.OrdinalIgnoreCase))
                {
                    double.TryParse(widthAttr.Value.Trim(), out width);
                }
                var toolTipAttr = ele.AttributeIC("ToolTip");
                string toolTip = toolTipAttr != null && !string.IsNullOrWhiteSpace(toolTipAttr.Value) ? toolTipAttr.Value : null;
                var selectDefaultAllAttr = ele.AttributeIC("SelectDefaultAll");
                // SelectDefaultAll, SingleSelect and IsRadioButton are true only when the
                // attribute is present and parses to true.
                bool selectDefaultAll = selectDefaultAllAttr != null && bool.TryParse(selectDefaultAllAttr.Value, out bool val) && val;
                var singleSelectAttr = ele.AttributeIC("SingleSelect");
                bool singleSelect = singleSelectAttr != null && bool.TryParse(singleSelectAttr.Value, out bool val1) && val1;
                var isRadioButtonAttr = ele.AttributeIC("IsRadioButton");
                bool isRadioButton = isRadioButtonAttr != null && bool.TryParse(isRadioButtonAttr.Value, out bool val2) && val2;
                bool isMandatory = ele.AttributeToBool("IsMandatory");
                string question = ele.AttributeIC("Question") != null ? ele.AttributeIC("Question").Value : string.Empty;
                string attrValue = ele.AttributeIC("VarName") != null ? ele.AttributeIC("VarName").Value : string.Empty;
                string preselectedItemsString = ele.AttributeIC("PreselectedItems") != null ? ele.AttributeIC("PreselectedItems").Value : string.Empty;
                string items;
                // With a config, the element text is trimmed and substituted, and whitespace-only
                // text gives an empty list. PreselectedItems is substituted only when it is a
                // variable, using the extra arguments false and true. Without a config, the raw
                // text is used.
                if (config != null)
                {
                    items = !string.IsNullOrWhiteSpace(ele.Value) ? config.InsertVariableFunct?.Invoke(ele.Value?.Trim() ?? ele.Value) : string.Empty;
                    if (preselectedItemsString.IsVariable())
                    {
                        preselectedItemsString = config.InsertVariableFunct?.Invoke(preselectedItemsString,false,true);  
                    }
                }
                else
                {
                    items = ele.Value;
                }
                int numItems = 0;
                if (ele.AttributeIC("NumberOfDisplayItems") != null)
                {
                    int.TryParse(ele.AttributeIC("NumberOfDisplayItems").Value, out numItems);
                }
                // NumberOfDisplayItems defaults to 5 when it is missing, unparseable or 0;
                // negative values pass through unchanged.
                if (numItems == 0)
                {
                    numItems = 5;
                }
                string displayAttr = ele.AttributeIC("Display") != null ? ele.AttributeIC("Display").Value : "ValueKey";
                string returnAttr = ele.AttributeIC("Return") != null ? ele.AttributeIC("Return").Value : "ValueKey";
                // NaN or 0 means automatic width, a positive value is used as is, and a negative
                // value becomes 200. For example, "abc" parses to 0 and so is automatic, while
                // "-5" gives 200.
                CheckListB checkListBoxControl = new CheckListB
                {
                    ToolTip = string.IsNullOrWhiteSpace(toolTip) ? null : toolTip,
                    Width = width.Equals(double.NaN) || width == 0 ? double.NaN : width > 0 ? width : 200,
                    Margin = new Thickness(3, 3, 0, 3),
                    IsCustomView = customGui,
                    VariableName = attrValue
                };
                // Only custom GUI records the variable pair, reads TabIndex, applies
                // NumberOfDisplayItems and removes the margin.
                if (customGui)
                {
                    // The pair uses the raw, untrimmed element text as the key and the substituted
                    // item list as the value.
                    if(ele.Value.HasVariableInString())
                    {
                        checkListBoxControl.InputVariable = new KeyValuePair<string, string>(ele.Value, items);
                    }
                    int.TryParse(ele.AttributeIC("TabIndex")?.Value, out int tabIndex);
                    checkListBoxControl.TabIndex = tabIndex;
                    checkListBoxControl.NumberOfDisplayItems = numItems;
                    checkListBoxControl.Margin = new Thickness(0);
                }
                // Items are built after the control exists because each item holds a callback to
                // the control's ValidateNow.
                SetItemSourceForCheckLb(items, isRadioButton, isMandatory, singleSelect, returnAttr, displayAttr, selectDefaultAll, checkListBoxControl, preselectedItemsString);
                if (winGrid != null && index > -1)
                {
                    checkListBoxControl.VerticalAlignment = VerticalAlignment.Center;
                    checkListBoxControl.HorizontalAlignment = HorizontalAlignment.Left;
                    // autosize it's set on runtime
                    var lbl = new TextBlock
                    {
                        Text = question + ":",
                        Margin = new Thickness(0, 3, 3, 5),
                        VerticalAlignment = VerticalAlignment.Center
                    };

                    Grid.SetColumn(lbl, 0);
                    Grid.SetRow(lbl, index);

                    Grid.SetColumn(checkListBoxControl, 1);
                    Grid.SetRow(checkListBoxControl, index);

                    winGrid.Children.Add(lbl);
                    winGrid.Children.Add(checkListBoxControl);
                }
                // InNewTab carries SelectDefaultAll, and Value is the raw trimmed element text
                // before substitution.
                ConfigContainer cc = new ConfigContainer
                {
                    InNewTab = selectDefaultAll,
                    Value = ele.Value.Trim(),
                    Name = attrValue,
                    Question = question,
                    Type = "CheckListBox",
                    UIControl = checkListBoxControl,
                    Coordinates = GetCoordinates(ele),
                    TabIndex = checkListBoxControl.TabIndex
                };
                if (customGui)
                {
                    // In custom GUI every setting is stored back as text, with Question stored
                    // empty and ItemsSource holding the substituted list. Width is written with
                    // the invariant culture, so an automatic width appears as "NaN".
                    cc.CustomAttributes = new Dictionary<string, string>
                    {
                        {"Width",width.ToString(CultureInfo.InvariantCulture)},
                        { "NumberOfDisplayItems",numItems.ToString()},
                        {"ToolTip",toolTip},
                        {"SelectDefaultAll",selectDefaultAll.ToString()},
                        {"PreselectedItems",preselectedItemsString},
                        {"SingleSelect",singleSelect.ToString()},
                        {"IsRadioButton",isRadioButton.ToString()},
                        {"IsMandatory",isMandatory.ToString()},
                        {"Display",displayAttr},
                        {"Return",returnAttr},
                        {"Question",string.Empty},
                        {"VarName",attrValue},
                        {"ItemsSource",items}
                    };
                }
                else
                {
                    // Dialog mode returns no custom attributes at all, not an empty dictionary.
                    cc.CustomAttributes = null;
                }
                return cc;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is shown to the user before
                // the empty container is returned.
                UIHelper.Instance.ShowMessageBox("Problem with add CheckListBox element...\n" + ex?.ToString(), MessageBoxImage.Warning);
                return new ConfigContainer();
            }
        }

        /// <summary>
        /// Sets the item source for check lb.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="isRadioButton">if set to <c>true</c> [is radio button].</param>
        /// <param name="isMandatory">if set to <c>true</c> [is mandatory].</param>
        /// <param name="singleSelect">if set to <c>true</c> [single select].</param>
        /// <param name="returnAttr">The return attribute.</param>
        /// <param name="displayAttr">The display attribute.</param>
        /// <param name="selectDefaultAll">if set to <c>true</c> [select default all].</param>
        /// <param name="checkListBoxControl">The check list box control.</param>
        /// <param name="preselectedItemsString">The preselected items string.</param>
        internal static void SetItemSourceForCheckLb(string items, bool isRadioButton, bool isMandatory, bool singleSelect, string returnAttr, string displayAttr, bool selectDefaultAll, CheckListB checkListBoxControl, string preselectedItemsString)
        {
            // The collection starts empty so that the copy loop below always has a collection to
            // copy, even when no items are parsed.
            ObservableCollection<CheckListBoxVm> checkListBoxItemsSource = new ObservableCollection<CheckListBoxVm>();
            // This is the same split as for the combo box, except that an entry without "**" gets
            // an empty value instead of a copy of the key. For example, "Red" gives key Red, value
            // "" and ValueKey Red.
            var elements = items.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(i =>
            {
                string[] result = i.Split(new[] { "**" }, StringSplitOptions.RemoveEmptyEntries);
                return result.Length == 0
                    ? new { ValueKey = string.Empty, Key = string.Empty, Value = string.Empty }
                    : new { ValueKey = i, Key = result[0], Value = result.Length > 1 ? result[1] : string.Empty };
            }).Where(a => !string.IsNullOrWhiteSpace(a.ValueKey)).ToArray();
            // Nothing is assigned to the control when the text is empty or every entry is blank.
            if (!string.IsNullOrEmpty(items) && elements.Any())
            {
                // Without a preselection string the array holds only zeros; item positions below
                // start at 1, so no item matches.
                int[] preselectedItemsNumbers = new int[items.Length];
                if (!string.IsNullOrEmpty(preselectedItemsString))
                {
                    // Preselection is a comma- or semicolon-separated list of one-based positions.
                    // Non-numbers become 0 and so match no item.
                    preselectedItemsNumbers = preselectedItemsString.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s =>
                    {
                        return int.TryParse(s, out int val) ? val : 0;
                    }).ToArray();
                }
                //Element is [abc]**** format.
                checkListBoxItemsSource = new ObservableCollection<CheckListBoxVm>(elements.Select((a, ordinalNumber) => new CheckListBoxVm(isRadioButton, isMandatory, singleSelect, ReadItemPart(returnAttr, a), () => checkListBoxControl.ValidateNow())
                {
                    ItemName = ReadItemPart(displayAttr, a),
                    IsSelected = selectDefaultAll ? true : (singleSelect && preselectedItemsNumbers[0] == ordinalNumber + 1) ? true : !singleSelect && preselectedItemsNumbers.Contains(ordinalNumber + 1),
                }).ToList());
                // The selection was set in the initializer above. SelectDefaultAll selects every
                // item; single select selects only the item at the first listed position;
                // otherwise every listed position is selected. For example, PreselectedItems="2,4"
                // on five items selects items 2 and 4, or only item 2 with SingleSelect.
                checkListBoxControl.ItemsSource = checkListBoxItemsSource;
                // In multi-select mode with SelectDefaultAll, the first item's selection is
                // assigned again after the control has its items; the initializer has already
                // selected every item in this case.
                if (!singleSelect && selectDefaultAll && checkListBoxItemsSource.Count > 0)
                {
                    checkListBoxItemsSource[0].IsSelected = true;
                }
            }
            // Each item receives its own new collection that holds all items of the list, so every
            // item has a reference to the whole list. The loop count follows the control's
            // ItemsSource.
            for (int i = 0; i < checkListBoxControl?.ItemsSource.Count(); i++)
            {
                checkListBoxControl.ItemsSource[i].ItemsSource = new ObservableCollection<CheckListBoxVm>(checkListBoxItemsSource);
            }
        }

        /// <summary>
        /// Reads the text block XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="index">The index.</param>
        /// <param name="config">The config.</param>
        /// <param name="customGui">if set to <c>true</c> [custom GUI].</param>
        /// <returns></returns>
        internal static ConfigContainer ReadTextBlockXml(XElement ele, int index = -1, ButtonConfig config = null, bool customGui = false)
        {
            // Any failure is shown in a warning box and turned into an empty ConfigContainer, as
            // in the check list reader.
            try
            {
                Grid winGrid = config?.DialogGrid;
                // Attribute can be inside "Element" or "Attribute"
                var textValue = ele.Value;
                // The Text attribute is used only when the element has no text of its own.
                if (string.IsNullOrEmpty(textValue))
                {
                    textValue = ele.AttributeIC("Text")?.Value ?? string.Empty;
                }

                // "##NewLine##" markers become real line breaks before substitution, so the
                // unsubstituted text kept below already contains them.
                textValue = textValue.Replace("##NewLine##", Environment.NewLine);
                string originalValue = textValue;
                textValue = config?.InsertVariableFunct(textValue) ?? textValue;
                string attrValue = ele.AttributeIC("VarName")?.Value ?? string.Empty;
                XAttribute boldAttr = ele.AttributeIC("Bold");
                XAttribute fontSizeAttr = ele.AttributeIC("FontSize");
                XAttribute widthAttr = ele.AttributeIC("Width");
                XAttribute heightAttr = ele.AttributeIC("Height");
                XAttribute fontColorAttr = ele.AttributeIC("FontColor");

                // Bold is read with an explicit false fallback. The separate attribute objects
                // read above let dialog mode tell an attribute that is absent from one set to its
                // default.
                bool bold = ele.AttributeToBool("Bold", false);
                bool useTerminalFont = ele.AttributeToBool("UseTerminalFontType");
                // Font size defaults to 12, width to 0 (automatic) and height to 25, and each
                // unparseable value falls back to the same default.
                string fontSizeStr = fontSizeAttr?.Value ?? "12";
                string widthStr = widthAttr?.Value ?? "0";
                string heightStr = heightAttr?.Value ?? "25";
                if (!double.TryParse(fontSizeStr, out double fontSize)) fontSize = 12;
                if (!double.TryParse(widthStr, out double width)) width = 0;
                if (!double.TryParse(heightStr, out double height)) height = 25;
                string fontColor = fontColorAttr?.Value ?? "#000000";
                SolidColorBrush color;
                // An unknown colour string makes BrushConverter throw, and the text falls back to
                // black; the default colour is black as well.
                try
                {
                    color = (SolidColorBrush)new BrushConverter().ConvertFromString(fontColor);
                }
                catch
                {
                    color = Brushes.Black;
                }

                // The Icon attribute is lower-cased, so "Warning" and "WARNING" both match. The
                // lowered text is kept for the container.
                string iconAttribute = ele.AttributeIC("Icon")?.Value.ToLower() ?? string.Empty;
                string icon = iconAttribute;

                // MaxWidth defaults to 350 when it is missing or not an integer, and it is applied
                // only in dialog mode.
                if (!int.TryParse(ele.AttributeIC("MaxWidth")?.Value.ToLower() ?? string.Empty, out int maxWidth))
                {
                    maxWidth = 350;
                }

                SolidColorBrush iconColor = Brushes.Black;

                // Each known icon name maps to a packaged image resource and a matching text
                // colour. Any other name, including none, means no icon and black.
                switch (icon)
                {
                    case "warning":
                        icon = "pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/Images/MessageBoxService/Exclamation.png";
                        iconColor = Brushes.DarkOrange;
                        break;
                    case "error":
                        icon = "pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/Images/MessageBoxService/Error.png";
                        iconColor = Brushes.DarkRed;
                        break;
                    case "information":
                        icon = "pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/Images/MessageBoxService/Information.png";
                        iconColor = Brushes.DarkGreen;
                        break;
                    default:
                        icon = string.Empty;
                        break;
                }
                // UseTerminalFontType switches to the monospaced Consolas font; otherwise Segoe UI
                // is used.
                FontFamily fontFamily = useTerminalFont ? new FontFamily("Consolas") : new FontFamily("Segoe UI");
                var textBlock = new MyTextBlock
                {
                    Margin = new Thickness(3, 0, 3, 0),
                    Content = textValue,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VariableName = attrValue,
                    FontFamily = fontFamily
                };
                // As in the other readers, a text that is a variable is paired with its
                // substituted text only in custom GUI.
                if (customGui && originalValue.IsVariable())
                {
                    textBlock.InputVariable = new KeyValuePair<string, string>(originalValue,textValue);
                }
                FontWeight weight = bold ? FontWeights.Bold : FontWeights.Normal;

                // The custom GUI applies the parsed styling directly. A width of 0 means automatic
                // width with no wrapping, and any other width fixes the width and wraps, so
                // Width="200" gives a 200-wide wrapped block.
                if (customGui)
                {
                    textBlock.Margin = new Thickness(0, 0, 0, 0);
                    textBlock.FontSize = fontSize;
                    textBlock.FontWeight = weight;
                    textBlock.Foreground = color;
                    textBlock.Height = height;
                    textBlock.Width = width== 0 ? double.NaN : width;
                    textBlock.TextWrapping = width == 0 ? TextWrapping.NoWrap : TextWrapping.Wrap;
                }
                UIElement uiElement = textBlock;
                // Dialog styling and icons need a config that is not in easy mode. With no config,
                // or in easy mode, the plain text block is returned as it is.
                if (config != null && !config.EasyMode)
                {
                    // Outside the custom GUI, missing attributes get dialog defaults: the colour
                    // follows the icon (black when there is none), the size is 13 instead of 12,
                    // and the text is bold unless a Bold attribute is present. For example,
                    // Icon="error" without FontColor gives dark red, bold, size-13 text.
                    if (!customGui)
                    {
                        textBlock.MaxWidth = maxWidth;
                        textBlock.Foreground = fontColorAttr != null ? color : iconColor;
                        textBlock.FontSize = fontSizeAttr != null ? fontSize : 13;
                        textBlock.FontWeight = boldAttr != null ? weight : FontWeights.Bold;
                    }
                    // Icons are added in custom GUI as well, whenever the config is not in easy
                    // mode.
                    if (!string.IsNullOrEmpty(icon))
                    {
                        textBlock.Margin = new Thickness(0);
                        DockPanel.SetDock(textBlock, Dock.Left);

                        var imgIcon = new Image
                        {
                            Width = 20,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(5, 0, 0, 0)
                        };
                        // BeginInit and EndInit bracket the property setup, so the image is loaded
                        // from the pack URI once UriSource has been set.
                        var bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.UriSource = new Uri(icon);
                        bmp.EndInit();
                        imgIcon.Source = bmp;
                        DockPanel.SetDock(imgIcon, Dock.Left);

                        // Both the text and the image are docked left with LastChildFill off, so
                        // the icon sits just after the text instead of stretching. The panel
                        // replaces the text block as the element that is placed and returned.
                        uiElement = new DockPanel
                        {
                            Margin = new Thickness(0, 3, 3, 3),
                            VerticalAlignment = VerticalAlignment.Center,
                            LastChildFill = false,
                            Children = { textBlock, imgIcon }
                        };
                    }
                }
                // Text blocks start in column 0, span both columns and get no question label.
                if (winGrid != null && index > -1)
                {
                    Grid.SetColumn(uiElement, 0);
                    Grid.SetColumnSpan(uiElement, 2);
                    Grid.SetRow(uiElement, index);

                    winGrid.Children.Add(uiElement);
                }

                // Value is the substituted text. icoAttributeValue holds the lower-cased Icon
                // attribute, not the image URI. No Name or TabIndex is set.
                return new ConfigContainer
                {
                    Type = "TextBlock",
                    Value = textValue,
                    UIControl = uiElement,
                    CustomAttributes = new Dictionary<string, string>
                    {
                        {"icoAttributeValue", iconAttribute}
                    },
                    Coordinates = GetCoordinates(ele),
                };
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox($"Problem with adding TextBlock element...\n{ex}", MessageBoxImage.Warning);
                return new ConfigContainer();
            }
        }

        /// <summary>
        /// Selects one part of a parsed list entry by name: "key" or "value" in any case, and
        /// otherwise the full ValueKey text. The item is dynamic so that the anonymous entry
        /// objects built in this class can be passed in; it needs Key, Value and ValueKey members,
        /// and a missing member fails at run time.
        /// </summary>
        internal static string ReadItemPart(string attribute, dynamic item)
        {
            if (attribute.Equals("key", StringComparison.OrdinalIgnoreCase))
            {
                return item.Key;
            }
            if (attribute.Equals("value", StringComparison.OrdinalIgnoreCase))
            {
                return item.Value;
            }
            return item.ValueKey;
        }

        /// <summary>
        /// Reads the group box XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="buttonConfig">The button configuration.</param>
        /// <returns></returns>
        public static ConfigContainer ReadGroupBoxXml(XElement ele, ButtonConfig buttonConfig)
        {
            // A missing header becomes the placeholder "Header not found" before substitution.
            // buttonConfig and its delegate must be non-null, because the delegate is invoked
            // directly.
            string header = ele.AttributeIC("HeaderName")?.Value ?? "Header not found";
            header = buttonConfig.InsertVariableFunct(header);
            string backgroundColor = ele.AttributeIC("BackgroundColor")?.Value ?? "#00FFFFFF";
            XAttribute widthAttribute = ele.AttributeIC("Width");
            XAttribute heightAttribute = ele.AttributeIC("Height");

            // Commas are turned into dots before an invariant parse, so "150,5" reads as 150.5,
            // but "1,000" becomes "1.000", which reads as 1. Missing or unparseable sizes default
            // to 200.
            if (widthAttribute == null || !double.TryParse(widthAttribute.Value.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out double width))
            {
                width = 200;
            }
            if (heightAttribute == null || !double.TryParse(heightAttribute.Value.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out double height))
            {
                height = 200;
            }
            SolidColorBrush background = Brushes.Transparent;
            var var = ele.AttributeIC("VarName")?.Value;
            try
            {
                // ColorConverter accepts named colours and hex forms. An invalid string throws,
                // the empty catch swallows it, and the background stays transparent. The default
                // "#00FFFFFF" has zero alpha, so it is transparent too.
                object color = ColorConverter.ConvertFromString(backgroundColor);
                if (color != null)
                {
                    Color convertedColor = (Color)color;
                    background = new SolidColorBrush(convertedColor);
                }
            }
            catch { }
            // The style comes from the application resources through FindResource, which throws
            // when the key is missing.
            var groupBox = new MyGroupBox
            {
                Width = width,
                Height = height,
                Header = header,
                Background = background,
                VariableName = var,
                Style = Application.Current.FindResource("GroupBoxWithNoHeaderStyle") as Style
            };
            // Only the control and its position are returned; there is no Type, Name or custom
            // attributes.
            return new ConfigContainer
            {
                UIControl = groupBox,
                Coordinates = GetCoordinates(ele),
            };
        }

        /// <summary>
        /// Reads the button XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="onButtonClickedAction">The action action.</param>
        /// <returns></returns>
        public static ConfigContainer ReadButtonXml(XElement ele, ButtonConfig config, Action<Dictionary<string, string>> onButtonClickedAction)
        {
            // A missing Content shows "BUTTON". The height is fixed at 25.
            string content = ele.AttributeIC("Content")?.Value ?? "BUTTON";
            double height = 25;
            // Width defaults to 100 through AttributeToInteger.
            int width = ele.AttributeToInteger("Width", 100);
            string variableName = ele.AttributeIC("VarName")?.Value;
            string toolTip = ele.AttributeIC("ToolTip")?.Value;
            // Buttons read TabIndex in every mode; a missing or non-integer value gives 0.
            int.TryParse(ele.AttributeIC("TabIndex")?.Value, out int tabIndex);
            string originalValue = content;
            // Content is substituted only when a config is present; originalValue keeps the raw
            // text.
            content = config?.InsertVariableFunct(content) ?? content;
            // ValidateControls selects the primary style, and otherwise the default style is used;
            // both come from application resources through FindResource.
            bool validateControls = ele.AttributeToBool("ValidateControls");
            // Tag holds the click settings. Action and RunOtherButton hold the full XML text of
            // those child elements, or null when absent. The same entries are returned again as
            // CustomAttributes.
            MyButton button = new MyButton
            {
                Width = width,
                Height = height,
                ToolTip = toolTip,
                VariableName = variableName,
                TabIndex = tabIndex,
                OnButtonClicked = onButtonClickedAction,
                Margin = new Thickness(0),
                Style = (validateControls ?
                        Application.Current.FindResource("PrimaryButtonStyle") :
                        Application.Current.FindResource("DefaultButtonStyle"))
                    as Style,
                Tag = new Dictionary<string, string>
                {
                    { "OnClickAction",ele.AttributeIC("OnClickAction")?.Value},
                    { "PostClickAction",ele.AttributeIC("PostClickAction")?.Value},
                    { "Action",ele.Element("Action")?.ToString()},
                    { "RunOtherButton",ele.Element("RunOtherButton")?.ToString()},
                    {"ValidateControls", validateControls.ToString() }
                }
            };
            button.Content = content;
            // Unlike the other readers, the raw/substituted pair is stored whenever the content is
            // a variable, whether or not the GUI is custom.
            if (originalValue.IsVariable())
            {
                button.InputVariable = new KeyValuePair<string, string>(originalValue, content);
            }
            // CustomAttributes repeats the Tag entries; ValidateControls is read from the element
            // a second time rather than reused.
            return new ConfigContainer
            {
                UIControl = button,
                Coordinates = GetCoordinates(ele),
                CustomAttributes = new Dictionary<string, string>
                {
                    { "OnClickAction",ele.AttributeIC("OnClickAction")?.Value},
                    { "PostClickAction",ele.AttributeIC("PostClickAction")?.Value},
                    { "Action",ele.Element("Action")?.ToString()},
                    { "RunOtherButton",ele.Element("RunOtherButton")?.ToString()},
                    {"ValidateControls", ele.AttributeToBool("ValidateControls").ToString() }
                },
            };
        }

        /// <summary>
        /// Reads the image XML.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <returns></returns>
        public static ConfigContainer ReadImageXml(XElement ele)
        {
            // Height and width default to 100.
            int height = ele.AttributeToInteger("Height", 100);
            int width = ele.AttributeToInteger("Width", 100);
            string sourceType = ele.AttributeIC("SourceType")?.Value;
            string source = ele.AttributeIC("Source")?.Value;
            string aspectRatio = ele.AttributeIC("AspectRatio")?.Value;
            string var = ele.AttributeIC("VarName")?.Value;
            try
            {
                ImageSource image = null;
                // For source type "This Device" in any case, a path that does not exist on disk is
                // reported and replaced by "default". A null source, or exactly "default", skips
                // the check.
                if (string.Equals(sourceType, "This Device", StringComparison.OrdinalIgnoreCase) && source != null && !source.Equals("default") && !System.IO.File.Exists(source))
                {
                    UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message", new List<string> { $"The specified Image path {source} does not exists at this device.", "A default image will be loaded." }, MessageBoxImage.Exclamation);
                    source = "default";
                }
                try
                {
                    // "default" in any case loads the built-in default image; otherwise the helper
                    // loads from the given source type and path.
                    image = string.Equals(source, "default", StringComparison.OrdinalIgnoreCase) ? Helper.LoadDefaultImage() : Helper.LoadImage(sourceType, source, null);
                }
                catch (Exception ex)
                {
                    // A load failure is reported but not rethrown, so the image control is still
                    // created, with no source.
                    UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message", new List<string> { "An error occurred while loading image.", ex.Message }, MessageBoxImage.Exclamation);
                }

                // Stretch is always Fill. AspectRatio is only passed back in CustomAttributes and
                // does not affect the control.
                var img = new MyImage
                {
                    Stretch = Stretch.Fill,
                    Width = width,
                    Height = height,
                    Source = image,
                    VariableName = var
                };
                // Source in CustomAttributes is "default" when the device path was missing, so the
                // stored setting matches the image actually shown.
                return new ConfigContainer
                {
                    UIControl = img,
                    Coordinates = GetCoordinates(ele),
                    CustomAttributes=new Dictionary<string,string>
                    {
                        { "SourceType",sourceType},
                        { "Source",source},
                        { "AspectRatio",aspectRatio},
                        { "VarName",var},
                    }
                };
            }
            catch (Exception e)
            {
                // This outer catch reports the failure in a plain message box and falls through to
                // the null return.
                MessageBox.Show($"{e.Message}{Environment.NewLine}Check the file name and try again.", "Load Picture", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            // null is returned only after the outer catch, and callers must handle it.
            return null;
        }

        /// <summary>
        /// Gets the coordinates.
        /// </summary>
        /// <param name="ele">The ele.</param>
        /// <returns></returns>
        private static Point GetCoordinates(XElement ele)
        {
            // X and Y are read as whole numbers. Every control reader in this class returns them,
            // including controls that are also placed in the dialog grid.
            int left = ele.AttributeToInteger("X");
            int top = ele.AttributeToInteger("Y");
            return new Point(left, top);
        }
    }
}
