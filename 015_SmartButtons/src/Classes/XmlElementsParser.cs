/*
 * Turns the XML elements of a button configuration into a flat list of ConfigContainer records,
 * one per recognised element, kept in the order the elements appear. The single extension method
 * walks config.ConfigElements and compares each element's local name with the ControlType names
 * and a few literal tags. It copies attributes, child elements and text into the matching fields
 * of ConfigContainer or a nested data object. Several kinds of element are handed to
 * ReadXmlUIElements, which builds their containers. Nothing is shared between iterations except
 * the growing result list, so each element is read on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Helpers.UI;
using static SmartButtons.Classes.Helper;
using static SmartButtons.Classes.MyExtensions;

namespace SmartButtons.Classes
{
    public static class XmlElementsParser
    {
        /// <summary>
        /// Extension on ButtonConfig that returns a new list, which is empty when no element is
        /// recognised. Each step below is its own if, not an else-if chain, so every element is
        /// tested against every tag name in turn. An element whose name matches none of them adds
        /// nothing. Errors other than the caught Excel case, such as non-numeric text passed to
        /// Convert.ToInt32, propagate out and end the whole parse.
        /// </summary>
        internal static List<ConfigContainer> ReadAllXElementsFromConfig(this ButtonConfig config)
        {
            List<ConfigContainer> result = new List<ConfigContainer>();

            // Elements are handled in the enumeration order of ConfigElements, which is the order
            // of the resulting containers.
            foreach (XElement configElement in config.ConfigElements)
            {
                // Most tag checks use ==, an ordinal and case-sensitive match against the enum
                // member's name.
                if (configElement.Name.LocalName == ControlType.ApiCall.ToString())
                {
                    var varName = configElement.AttributeIC("VarName")?.Value;
                    // When the KeyAuthHeaderValue value is wrapped in braces, the text inside them
                    // is passed to Helper.DecryptBase64String. Otherwise it is used as written,
                    // after surrounding whitespace is trimmed for the check only.
                    var authHeaderValue = configElement.AttributeIC("KeyAuthHeaderValue")?.Value;
                    if (!string.IsNullOrWhiteSpace(authHeaderValue))
                    {
                        var auxValue = authHeaderValue.Trim();
                        // Example: "  {abc}  " trims to "{abc}", which passes both checks, so
                        // DecryptBase64String receives "abc". A value of "abc" without braces is
                        // stored unchanged.
                        if (auxValue.StartsWith("{") && auxValue.EndsWith("}"))
                        {
                            // TrimEnd and TrimStart remove every leading and trailing brace, not
                            // just one of each.
                            authHeaderValue = Helper.DecryptBase64String(auxValue.TrimEnd('}').TrimStart('{'));
                        }
                    }

                    // Only the Url is URL-decoded, so "%20" becomes a space. The other attributes
                    // are copied raw and are null when missing.
                    var data = new ApiCallElement()
                    {
                        Url = WebUtility.UrlDecode(configElement.AttributeIC("Url")?.Value),
                        Method = configElement.AttributeIC("Method")?.Value,
                        AuthType = configElement.AttributeIC("AuthType")?.Value,
                        Parameters = configElement.AttributeIC("Parameters")?.Value,
                        AuthorizationHeaderValue = configElement.AttributeIC("AuthorizationHeaderValue")?.Value,
                        KeyAuthHeaderName = configElement.AttributeIC("KeyAuthHeaderName")?.Value,
                        KeyAuthHeaderValue = authHeaderValue,
                    };

                    result.Add(new ConfigContainer()
                    {
                        ApiCallData = data,
                        Name = varName,
                        Type = ControlType.ApiCall.ToString(),
                    });
                }

                if (configElement.Name.LocalName == ControlType.ConditionalAction.ToString())
                {
                    // Missing True or False children give a null list, not an empty one. An empty
                    // True element gives an empty list.
                    var trueElements = configElement.Element("True") != null ?
                        configElement.Element("True").Elements().ToList() :
                        null;
                    var falseElements = configElement.Element("False") != null ?
                        configElement.Element("False").Elements().ToList() :
                        null;

                    bool trueEasyMode = false;
                    bool falseEasyMode = false;
                    // EasyMode is read only from a branch element that exists, so a missing branch
                    // keeps the false default.
                    if (trueElements != null)
                    {
                        trueEasyMode = configElement.Element("True").AttributeToBool("EasyMode");
                    }
                    if (falseElements != null)
                    {
                        falseEasyMode = configElement.Element("False").AttributeToBool("EasyMode");
                    }

                    result.Add(new ConfigContainer()
                    {
                        ConditionalAction = new IfConditionData()
                        {
                            FalseEasyMode = falseEasyMode,
                            TrueEasyMode = trueEasyMode,
                            TrueXElements = trueElements,
                            FalseXElements = falseElements,
                            Condition = configElement.AttributeIC("Condition")?.Value
                        },
                        Type = ControlType.ConditionalAction.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.JsSnippet.ToString())
                {
                    // A missing VarName becomes an empty string here, while the ApiCall branch
                    // leaves it null.
                    var variableName = configElement.AttributeIC("VarName")?.Value ?? string.Empty;
                    var urlElements = configElement.ElementIC("ScriptsUrls")?.ElementsIc("Url");
                    // Each URL is trimmed and kept only if it begins with "http" in any letter
                    // case, so values beginning with https also pass. With no ScriptsUrls child
                    // the whole chain yields null rather than an empty array.
                    var urlValues = urlElements
                      ?.Select(a => a.Value.Trim())
                      .Where(a => a.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                      .ToArray();
                    var jsSnippetData = new JsSnippetData()
                    {
                        JsCode = configElement.ElementIC("Code")?.Value,
                        ScriptToLoad = urlValues,
                        VarName = variableName
                    };
                    result.Add(new ConfigContainer()
                    {
                        Name = variableName,
                        Type = ControlType.JsSnippet.ToString(),
                        JsSnippet = jsSnippetData
                    });
                }

                if (configElement.Name.LocalName == ControlType.ReadFromExcel.ToString())
                {
                    // An ExcelPath attribute wins over an ExcelPath child element. The same
                    // attribute test also decides which way the Excel data is read below.
                    ReadFromExcelTag excel = new ReadFromExcelTag()
                    {
                        ExcelInfos = new List<ExcelInfo>(),
                        ExcelPath = configElement.AttributeIC("ExcelPath") != null ?
                        configElement.AttributeIC("ExcelPath").Value :
                        configElement.Element("ExcelPath")?.Value,
                    };
                    try
                    {
                        // With the attribute, the whole element is taken as one Excel description.
                        // Without it, each ExcelInfo child is read separately. A null result from
                        // ReadExcelData is skipped in both cases.
                        if (configElement.AttributeIC("ExcelPath") != null)
                        {
                            var excelInfo = Helper.ReadExcelData(configElement);
                            if (excelInfo != null)
                            {
                                excel.ExcelInfos.Add(excelInfo);
                            }
                        }
                        else
                        {
                            foreach (var excelTag in configElement.Elements("ExcelInfo"))
                            {
                                var excelInfo = Helper.ReadExcelData(excelTag);
                                if (excelInfo != null)
                                {
                                    excel.ExcelInfos.Add(excelInfo);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message", new List<string>() { "Loading <script> failed:", ex.Message }, System.Windows.MessageBoxImage.Warning);
                    }
                    result.Add(new ConfigContainer()
                    {
                        ReadFromExcel = excel,
                        Name = string.Empty,
                        Type = ControlType.ReadFromExcel.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.RunExe.ToString())
                {
                    var fileName = configElement.AttributeIC("FileName") != null ?
                        configElement.AttributeIC("FileName").Value :
                        string.Empty;
                    // A RunExe element without a non-empty FileName adds no container and only
                    // shows a message. The Arguments child text, empty when that child is absent,
                    // goes into Value.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var arguments = configElement.Element("Arguments") != null ?
                              configElement.Element("Arguments").Value :
                              string.Empty;
                        result.Add(new ConfigContainer()
                        {
                            Name = fileName,
                            Value = arguments,
                            Type = ControlType.RunExe.ToString()
                        });
                    }
                    else
                    {
                        UIHelper.Instance.ShowMessageBox($"{ControlType.RunExe} element must have [FileName] attribute specified");
                    }
                }

                if (configElement.Name.LocalName == ControlType.RunOtherButton.ToString())
                {
                    // Value is the element's text content, which includes the text of all
                    // descendants. The ButtonName attribute is used only when that text is empty.
                    var btnValue = configElement.Value;
                    if (string.IsNullOrEmpty(btnValue))
                    {
                        btnValue = configElement.AttributeIC("ButtonName") != null ?
                            configElement.AttributeIC("ButtonName").Value :
                            string.Empty;
                    }
                    result.Add(new ConfigContainer()
                    {
                        Value = btnValue,
                        Type = ControlType.RunOtherButton.ToString()
                    });
                }

                // BreakForEach is matched without regard to letter case and is stored with a
                // literal type name. Its Condition text goes into Value, null if the attribute is
                // absent.
                if (configElement.Name.LocalName.Equals("BreakForEach", StringComparison.OrdinalIgnoreCase))
                {
                    var condition = configElement.AttributeIC("Condition")?.Value;
                    result.Add(new ConfigContainer()
                    {
                        Value = condition,
                        Type = "BreakForEach"
                    });
                }

                // "br" is matched in any letter case by lowering the name first. It carries no
                // data.
                if (configElement.Name.LocalName.ToLower() == "br")
                {
                    result.Add(new ConfigContainer { Value = string.Empty, Type = nameof(ControlType.br) });
                }


                if (configElement.Name.LocalName == ControlType.ShowMessage.ToString())
                {
                    // Text content takes priority over the Message attribute, as in
                    // RunOtherButton.
                    var msgValue = configElement.Value;
                    if (string.IsNullOrEmpty(msgValue))
                    {
                        msgValue = configElement.AttributeIC("Message") != null ?
                            configElement.AttributeIC("Message").Value :
                            string.Empty;
                    }
                    // Both flags default to false here. The ClearScreen value is stored in
                    // InNewTab, and RunCommand later reads ClearScreen with a default of true.
                    bool inTerminal = configElement.AttributeToBool("ShowInTerminal", false);
                    bool clearScreen = configElement.AttributeToBool("ClearScreen", false);

                    result.Add(new ConfigContainer()
                    {
                        InNewTab = clearScreen,
                        Value = msgValue,
                        IfShowInTerminal = inTerminal,
                        Type = nameof(ControlType.ShowMessage)
                    });
                }

                if (configElement.Name.LocalName == ControlType.QuestionsBlock.ToString())
                {
                    // The question child elements are kept as raw XElements for later reading,
                    // along with every attribute of the block.
                    result.Add(new ConfigContainer()
                    {
                        QuestionsBlock = configElement.Elements().ToList(),
                        Type = ControlType.QuestionsBlock.ToString(),
                        CustomAttributes = configElement.GetAllAttributes(),
                    });
                }

                if (configElement.Name.LocalName == ControlType.VariableMatch.ToString())
                {
                    // VarName and Source are trimmed, and either one becomes an empty string when
                    // missing. Source is stored in NewVarOrString.
                    string variableName = configElement.AttributeIC("VarName") != null ?
                        configElement.AttributeIC("VarName").Value.Trim() :
                        string.Empty;
                    string source = configElement.AttributeIC("Source") != null ?
                        configElement.AttributeIC("Source").Value.Trim() :
                        string.Empty;
                    result.Add(new ConfigContainer()
                    {
                        Name = variableName,
                        NewVarOrString = source,
                        Type = ControlType.VariableMatch.ToString(),
                    });
                }

                if (configElement.Name.LocalName == ControlType.Variable.ToString())
                {
                    string variableName = configElement.AttributeIC("VarName") != null ?
                        configElement.AttributeIC("VarName").Value.Trim() :
                        string.Empty;
                    // Text content wins over the Text attribute. Neither is trimmed, while VarName
                    // is.
                    string textContent = configElement.Value;
                    if (string.IsNullOrEmpty(textContent))
                    {
                        textContent = configElement.AttributeIC("Text") != null ?
                        configElement.AttributeIC("Text").Value :
                        string.Empty;
                    }

                    bool isGeneralStorage = configElement.AttributeToBool("GeneralStorage");

                    result.Add(new ConfigContainer()
                    {
                        Name = variableName,
                        Value = textContent,
                        Type = ControlType.Variable.ToString(),
                        IsGeneralStorage = isGeneralStorage
                    });
                }

                if (configElement.Name.LocalName == ControlType.SetStringBlock.ToString())
                {
                    SetString setString = new SetString();
                    string variableName = configElement.AttributeIC("VarName") != null ?
                        configElement.AttributeIC("VarName").Value :
                        string.Empty;
                    string sendCommand = configElement.AttributeIC("RunCommand") != null ?
                        configElement.AttributeIC("RunCommand").Value :
                        string.Empty;
                    // A missing EnterClickColumnNumber or EnterClickLineNumber counts as 0. A
                    // present attribute with non-numeric text makes Convert.ToInt32 throw a
                    // FormatException.
                    var enterColNo = configElement.AttributeIC("EnterClickColumnNumber") != null ?
                         Convert.ToInt32(configElement.AttributeIC("EnterClickColumnNumber").Value.Trim()) :
                         0;
                    var enterRowNo = configElement.AttributeIC("EnterClickLineNumber") != null ?
                        Convert.ToInt32(configElement.AttributeIC("EnterClickLineNumber").Value.Trim()) :
                        0;
                    List<SetStringData> setStrings = new List<SetStringData>();
                    // Only direct children named after ControlType.SetString are read. Their
                    // trimmed text is used, or the trimmed Text attribute when the text is empty.
                    foreach (var item in configElement.Elements(ControlType.SetString.ToString()))
                    {
                        var setStringContent = item.Value.Trim();
                        if (string.IsNullOrEmpty(setStringContent))
                        {
                            setStringContent = item.AttributeIC("Text") != null ?
                        item.AttributeIC("Text").Value.Trim() :
                        string.Empty;
                        }
                        var colNumber = item.AttributeIC("Column") != null ?
                       Convert.ToInt32(item.AttributeIC("Column").Value.Trim()) :
                       0;
                        var rowNumber = item.AttributeIC("Row") != null ?
                       Convert.ToInt32(item.AttributeIC("Row").Value.Trim()) :
                       0;
                        // Column and Row are shifted down by one. Column="5" Row="2" becomes
                        // Column 4 and Row 1, and a missing attribute becomes -1.
                        setStrings.Add(new SetStringData
                        {
                            StringContent = setStringContent,
                            Column = colNumber - 1,
                            Row = rowNumber - 1
                        });
                    }
                    // The line number gets the same minus-one shift, so a missing
                    // EnterClickLineNumber gives -1. The column number is stored exactly as read,
                    // so a missing one stays 0.
                    setString.EnterClickLineNumber = enterRowNo - 1;
                    setString.EnterClickColumnNumber = enterColNo;
                    setString.SetStringList = setStrings;
                    result.Add(new ConfigContainer()
                    {
                        Value = sendCommand,
                        Name = variableName,
                        SetString = setString,
                        Type = ControlType.SetStringBlock.ToString()
                    });
                }



                if (configElement.Name.LocalName == ControlType.GetString.ToString())
                {
                    // The element text is taken as the regular expression and is not trimmed.
                    // Column, Length and Row are stored as read, with no shift, and default to 0.
                    var regExSearch = configElement.Value;
                    var rowSearch = configElement.AttributeIC("RowSearch") != null ?
                          configElement.AttributeIC("RowSearch").Value :
                          string.Empty;
                    var columnNumber = configElement.AttributeIC("Column") != null ?
                        Convert.ToInt32(configElement.AttributeIC("Column").Value.Trim()) :
                        0;
                    var length = configElement.AttributeIC("Length") != null ?
                        Convert.ToInt32(configElement.AttributeIC("Length").Value.Trim()) :
                        0;
                    var rowNumber = configElement.AttributeIC("Row") != null ?
                        Convert.ToInt32(configElement.AttributeIC("Row").Value.Trim()) :
                        0;
                    bool firstMatch = configElement.AttributeToBool("FirstMatch");
                    bool singleLine = configElement.AttributeToBool("SingleLine");
                    result.Add(new ConfigContainer()
                    {
                        Name = configElement.AttributeIC("VarName").Value,
                        Value = rowSearch,
                        GetString = new GetStrFromDisplay
                        {
                            Column = columnNumber,
                            Length = length,
                            Row = rowNumber,
                            RegExSearch = regExSearch,
                            SingleMatch = firstMatch,
                            SingleLine = singleLine,
                        },
                        Type = ControlType.GetString.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.DateTime.ToString())
                {
                    var dateTimeFormat = configElement.AttributeIC("DateTimeFormat") != null ?
                        configElement.AttributeIC("DateTimeFormat").Value :
                        string.Empty;
                    var language = configElement.AttributeIC("Language") != null ?
                        configElement.AttributeIC("Language").Value.Trim() :
                        string.Empty;
                    // Day, hour and minute offsets come from AttributeToInteger with a default of
                    // 0, so a missing attribute means no shift.
                    var addOrRemoveDays = configElement.AttributeToInteger("AddOrRemoveDays", 0);
                    var addOrRemoveHours = configElement.AttributeToInteger("AddOrRemoveHours", 0);
                    var addOrRemoveMinutes = configElement.AttributeToInteger("AddOrRemoveMinutes", 0);
                    var inputDateLanguage = configElement.AttributeIC("InputDateLanguage") != null ?
                        configElement.AttributeIC("InputDateLanguage").Value.Trim() :
                        string.Empty;
                    var inputDateTimeFormat = configElement.AttributeIC("InputDateFormat") != null ?
                       configElement.AttributeIC("InputDateFormat").Value.Trim() :
                       string.Empty;
                    var inputDateValue = configElement.AttributeIC("InputDate") != null ?
                       configElement.AttributeIC("InputDate").Value.Trim() :
                       string.Empty;
                    // Non-empty element text overrides the InputDate attribute. The chosen input
                    // date is stored in Value, not in DateTimeElement.
                    var inputDate = !string.IsNullOrEmpty(configElement.Value) ?
                       configElement.Value :
                       inputDateValue;
                    var timeZone = configElement.AttributeIC("TimeZone") != null ?
                        configElement.AttributeIC("TimeZone").Value :
                        string.Empty;
                    result.Add(new ConfigContainer()
                    {
                        Name = configElement.AttributeIC("VarName") != null ?
                        configElement.AttributeIC("VarName").Value :
                        string.Empty,
                        Value = inputDate,
                        DateTimeElement = new CurrentDateTime()
                        {
                            AddOrRemoveDays = addOrRemoveDays,
                            AddOrRemoveHours = addOrRemoveHours,
                            AddOrRemoveMinutes = addOrRemoveMinutes,
                            DateTimeFormat = dateTimeFormat,
                            Language = language,
                            TimeZone = timeZone,
                            InputDateLanguage = inputDateLanguage,
                            InputDateTimeFormat = inputDateTimeFormat
                        },
                        Type = ControlType.DateTime.ToString()
                    });
                }


                if (configElement.Name.LocalName == ControlType.ManageCollection.ToString())
                {
                    // When an attribute is missing, the ?. short-circuits the Trim as well, so the
                    // variable is null and the TryParse below fails.
                    var actionType = configElement.AttributeIC("ActionType")?.Value.Trim();
                    var operateOn = configElement.AttributeIC("OperateOn")?.Value.Trim();
                    var returnKey = configElement.AttributeIC("Return")?.Value.Trim();
                    var uniqueType = configElement.AttributeIC("FilterUnique")?.Value.Trim();
                    // The generic Enum.TryParse used here matches case-sensitively and also
                    // accepts numeric strings. When parsing fails, ActionType and UniqueType keep
                    // the enum's default value.
                    Enum.TryParse<CmbManagingCollectionActionType>(actionType, out CmbManagingCollectionActionType actionKeyType);
                    var isOperateOnSuccess = Enum.TryParse<CmbManagingCollectionKeyValue>(operateOn, out CmbManagingCollectionKeyValue operateOnKeyValue);
                    var isReturnKeySuccess = Enum.TryParse<CmbManagingCollectionKeyValue>(returnKey, out CmbManagingCollectionKeyValue returnKeyValue);
                    Enum.TryParse<DistinctEnumType>(uniqueType, out DistinctEnumType uniqueKeyType);
                    result.Add(new ConfigContainer()
                    {
                        Name = configElement.AttributeIC("VarName")?.Value,
                        Value = configElement.Value.Trim(),
                        ManageCollectionEle = new ManageCollectionElement()
                        {
                            ActionType = actionKeyType,
                            OperateOnKeyValue = isOperateOnSuccess ? operateOnKeyValue : CmbManagingCollectionKeyValue.Value,
                            ReturnKeyValue = isReturnKeySuccess ? returnKeyValue : CmbManagingCollectionKeyValue.Key,
                            UniqueType = uniqueKeyType
                        },
                        Type = ControlType.ManageCollection.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.RunCommand.ToString())
                {
                    bool respAll = configElement.AttributeToBool("ResponseAll");
                    bool standardCmd = configElement.AttributeToBool("StandardCommand");
                    bool inBackground = configElement.AttributeToBool("BackgroundCommand");
                    bool withoutRefreshPnr = configElement.AttributeToBool("WithoutRefreshPnr");
                    bool inNewTab = configElement.AttributeToBool("ShowInNewTab");
                    bool clearScreen = configElement.AttributeToBool("ClearScreen", true);

                    var command = configElement.Value;
                    // OutputWindow is split on '-'. "2-5" gives first page 2 and second page 5,
                    // and "3" gives 3 and 0. A missing attribute splits "" into one empty part,
                    // and both numbers stay 0 because TryParse fails.
                    var pages = (configElement.AttributeIC("OutputWindow") != null ?
                            configElement.AttributeIC("OutputWindow").Value :
                            string.Empty).Split('-');

                    int.TryParse(pages[0], out int firstPage);
                    int secondPage = 0;
                    if (pages.Length > 1)
                    {
                        int.TryParse(pages[1], out secondPage);
                    }

                    // Element text is used untrimmed as the command. The Command attribute,
                    // trimmed, is used only when that text is empty.
                    if (string.IsNullOrEmpty(command))
                    {
                        command = configElement.AttributeIC("Command") != null ?
                            configElement.AttributeIC("Command").Value.Trim() :
                            string.Empty;
                    }

                    result.Add(new ConfigContainer()
                    {
                        RunCommand = new TerminalCommand()
                        {
                            RunInBackground = inBackground,
                            StandardCommand = standardCmd,
                            WithoutRefreshPnrViewer = withoutRefreshPnr,
                            ClearScreen = clearScreen,
                            ResponseAll = respAll,
                            InNewTab = inNewTab,
                            Command = command,
                            OutputWindowFirstNumber = firstPage,
                            OutputWindowSecondNumber = secondPage
                        },
                        Type = ControlType.RunCommand.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.ArithmeticalOperation.ToString())
                {
                    var varName = configElement.AttributeIC("VarName")?.Value;
                    var decimalDigit = configElement.AttributeIC("DecimalDigit")?.Value;
                    var forceDecimalDigit = configElement.AttributeToBool("ForceDecimalDigit");

                    result.Add(new ConfigContainer()
                    {
                        Name = varName,
                        Value = configElement.Value,
                        Type = ControlType.ArithmeticalOperation.ToString(),
                        CustomAttributes = new Dictionary<string, string>()
                        {
                            { "DecimalDigit", decimalDigit ?? "0" },
                            { "ForceDecimalDigit", forceDecimalDigit.ToString() }
                        }
                    });
                }

                // StringOperation is matched without regard to letter case, unlike most tags here.
                if (string.Equals(configElement.Name.LocalName, ControlType.StringOperation.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    var varName = configElement.AttributeIC("VarName")?.Value;
                    var operationType = configElement.AttributeIC("Type")?.Value;
                    // A Source child element with non-empty text wins over the Source attribute.
                    var source = configElement.Element("Source")?.Value;
                    if (string.IsNullOrEmpty(source))
                    {
                        source = configElement.AttributeIC("Source")?.Value;
                    }

                    var containerData = new ConfigContainer()
                    {
                        Name = varName,
                        Value = source,
                        Type = ControlType.StringOperation.ToString(),
                        CustomAttributes = new Dictionary<string, string>()
                        {
                            { "OperationType", operationType }
                        }
                    };
                    var argumentsXml = configElement.Element("Arguments");
                    if (argumentsXml != null)
                    {
                        // Each Argument that has a Name attribute adds an entry keyed by that
                        // name, and unnamed arguments are skipped. Dictionary.Add throws an
                        // ArgumentException on a repeated name, including a name equal to
                        // "OperationType".
                        foreach (var lastArg in argumentsXml.Elements("Argument"))
                        {
                            var name = lastArg.AttributeIC("Name");
                            if (name != null)
                            {
                                containerData.CustomAttributes.Add(name.Value, lastArg?.Value);
                            }
                        }
                    }
                    result.Add(containerData);
                }

                if (configElement.Name.LocalName == ControlType.CheckListBox.ToString())
                {
                    // The whole element, not its children, is wrapped in a one-item list so that
                    // it can go through the QuestionsBlock path.
                    result.Add(new ConfigContainer()
                    {
                        QuestionsBlock = new List<XElement>() { configElement },
                        Type = ControlType.CheckListBox.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.CheckComboBox.ToString())
                {
                    result.Add(new ConfigContainer()
                    {
                        QuestionsBlock = new List<XElement>() { configElement },
                        Type = ControlType.CheckComboBox.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.ForEach.ToString())
                {
                    // ForEach, TextBox, ComboBox, DatePicker and FileOperation containers are
                    // built by ReadXmlUIElements. Their results are added as returned, and only
                    // TextBlock's result is checked for null first.
                    result.Add(ReadXmlUIElements.ReadForEachXml(configElement));
                }

                if (configElement.Name.LocalName == ControlType.TextBox.ToString())
                {
                    result.Add(ReadXmlUIElements.ReadTextBoxXml(configElement, -1, config, false));
                }

                if (configElement.Name.LocalName == ControlType.TextBlock.ToString())
                {
                    var configContainer = ReadXmlUIElements.ReadTextBlockXml(configElement, -1, config, false);
                    if (configContainer != null)
                    {
                        result.Add(configContainer);
                    }
                }

                if (configElement.Name.LocalName == ControlType.ComboBox.ToString())
                {
                    result.Add(ReadXmlUIElements.ReadComboBoxXml(configElement, -1, config, false));
                }

                if (configElement.Name.LocalName == ControlType.DatePicker.ToString())
                {
                    result.Add(ReadXmlUIElements.ReadDatePickerXml(configElement, -1, config, false));
                }

                if (configElement.Name.LocalName == ControlType.Snippet.ToString() ||
                    configElement.Name.LocalName == ControlType.SnippetClass.ToString() ||
                    configElement.Name.LocalName == ControlType.SnippetMethod.ToString())
                {
                    // The three snippet tags share one branch. Type keeps the element's own local
                    // name, so each kind stays distinguishable. The code text is trimmed.
                    var varName = configElement.AttributeIC("VarName") != null ?
                       configElement.AttributeIC("VarName").Value :
                       string.Empty;
                    result.Add(new ConfigContainer
                    {
                        Value = configElement.Value.Trim(),
                        Name = varName,
                        Type = configElement.Name.LocalName
                    });
                }

                if (ControlType.Exit.EqualsToString(configElement.Name.LocalName, true))
                {
                    // Exit carries no data. Its name and type are both the ControlType.Exit name.
                    result.Add(new ConfigContainer
                    {
                        Name = ControlType.Exit.ToString(),
                        Type = ControlType.Exit.ToString(),
                    });
                }

                if (configElement.Name.LocalName == ControlType.BenchmarkPerPax.ToString())
                {
                    // The trimmed element text is the only data kept for BenchmarkPerPax.
                    result.Add(new ConfigContainer
                    {
                        Value = configElement.Value.Trim(),
                        Type = ControlType.BenchmarkPerPax.ToString()
                    });
                }

                if (configElement.Name.LocalName == ControlType.FileOperation.ToString())
                {
                    result.Add(ReadXmlUIElements.ReadFileOperation(configElement));
                }

                if (ControlType.BookingFileBrowser.EqualsToString(configElement.Name.LocalName, true))
                {
                    var varName = configElement.AttributeIC("VarName")?.Value ?? string.Empty;
                    var refreshBookingFile = configElement.AttributeToBool("RefreshBookingFile");
                    var loadFiledFaresDetails = configElement.AttributeToBool("LoadFiledFaresDetails");
                    var value = configElement.Value;

                    // Every attribute of the element is copied into CustomAttributes, keyed by
                    // local name. ToDictionary throws if two attributes share a local name in
                    // different namespaces.
                    result.Add(new ConfigContainer
                    {
                        Name = varName,
                        Type = ControlType.BookingFileBrowser.ToString(),
                        Value = value,
                        CustomAttributes = configElement.Attributes()
                            .ToDictionary(k => k.Name.LocalName, v => v.Value)
                    });
                }
            }
            // The list may be empty. It holds no entry for unrecognised elements, for a RunExe
            // without a FileName, or for a TextBlock that produced null.
            return result;
        }
    }
}
