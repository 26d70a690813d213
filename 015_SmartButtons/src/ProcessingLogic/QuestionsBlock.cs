/*
 * Builds a question dialog from the XML elements in the container's QuestionsBlock and shows it
 * through the DialogWindowProcessor. In plain mode it reads a fixed set of element kinds in
 * document order and shows them. In designer or customview mode it places controls on a Canvas at
 * their coordinates and wires field behaviours. Each behaviour-driven control is mapped to the
 * controls and variable snapshots its conditions read, and it is re-evaluated when one of those
 * changes. ProcessQuestionsBlock must run first, because the behaviour wrapper and dependency
 * dictionary it fills are later read by the ControlStateChanged handler and the button click
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using MessageBox = System.Windows.MessageBox;

namespace SmartButtons.ProcessingLogic
{
    /// <summary>
    /// Holds per-dialog state: the button being run, the container whose questions are shown, and
    /// the view model used to start nested or other buttons.
    /// </summary>
    internal class QuestionsBlock
    {
        private readonly ButtonConfig _buttonConfig;
        private readonly ConfigContainer _configContainer;
        private readonly ButtonsVm _buttonsVm;

        /// <summary>
        /// Key is a control that owns a field behaviour; the value lists what that behaviour's
        /// conditions read, either other controls or VariableBehaviourTemplate snapshots of
        /// variable values. It is filled during layout and then looked up by reference in the
        /// change handler and after button clicks.
        /// </summary>
        private Dictionary<IControlBehaviorChanged, List<IControlBehaviorChanged>> DictControlBehaviourChanged { get; set; } =
            new Dictionary<IControlBehaviorChanged, List<IControlBehaviorChanged>>();

        /// <summary>
        /// Replaced only when a FieldBehaviours element is present in the questions block;
        /// otherwise this default instance is what every behaviour lookup iterates.
        /// </summary>
        private FieldBehaviourWrapper FieldBehaviourWrapper { get; set; } = new FieldBehaviourWrapper();

        public QuestionsBlock(ButtonConfig buttonConfig, ConfigContainer configContainer, ButtonsVm buttonVm)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
            _buttonsVm = buttonVm;
        }

        /// <summary>
        /// Returns true only when an Exit element is reached in plain mode, after the button config
        /// has been cleared and without showing any window; every other path shows the window and
        /// returns false.
        /// </summary>
        internal bool ProcessQuestionsBlock(DialogWindowProcessor dialogProcessor)
        {
            var uiElements = new List<ConfigContainer>();

            // The designer attribute takes precedence: when it exists, customview is never
            // consulted, even if designer does not parse. For example, designer="abc" with
            // customview="true" makes TryParse fail, leaving false and choosing plain mode.
            bool isDesignerMode = false;

            if (_configContainer.CustomAttributes.ContainsKey("designer"))
            {
                bool.TryParse(_configContainer.CustomAttributes["designer"], out isDesignerMode);
            }
            else if (_configContainer.CustomAttributes.ContainsKey("customview"))
            {
                bool.TryParse(_configContainer.CustomAttributes["customview"], out isDesignerMode);
            }

            if (!isDesignerMode)
            {
                // The index advances for every element, including unrecognised ones and TextBlocks
                // that produced no container, so each control's index equals its element position
                // in the XML.
                int index = 0;
                foreach (var question in _configContainer.QuestionsBlock)
                {
                    switch (question.Name.LocalName)
                    {
                        // Elements already read before Exit are discarded, because no window is
                        // shown.
                        case "Exit":
                            _buttonConfig.Clear();
                            return true;

                        case "TextBox":
                            uiElements.Add(ReadXmlUIElements.ReadTextBoxXml(question, index, _buttonConfig));
                            break;

                        case "ComboBox":
                            uiElements.Add(ReadXmlUIElements.ReadComboBoxXml(question, index, _buttonConfig));
                            break;

                        case "DatePicker":
                            uiElements.Add(ReadXmlUIElements.ReadDatePickerXml(question, index, _buttonConfig));
                            break;

                        case "CheckListBox":
                            uiElements.Add(ReadXmlUIElements.ReadCheckListBoxXml(question, index, _buttonConfig));
                            break;

                        case "CheckComboBox":
                            uiElements.Add(ReadXmlUIElements.ReadCheckComboBoxXml(question, index, _buttonConfig));
                            break;

                        case "TextBlock":
                            var textBlockCont = ReadXmlUIElements.ReadTextBlockXml(question, index, _buttonConfig, false);
                            if (textBlockCont != null)
                                uiElements.Add(textBlockCont);
                            break;
                    }
                    index++;
                }

                // Plain mode passes no canvas, so layout is left to the dialog processor.
                dialogProcessor.ShowWinWithQuestions(uiElements, _configContainer.CustomAttributes);
            }
            else
            {
                // in case of customview
                var xmlFieldBehaviours = _configContainer.QuestionsBlock.FirstOrDefault(q => string.Equals(q.Name.LocalName, "FieldBehaviours"));
                // Behaviours must be loaded before the control loop below, because
                // AttachControlToEvent checks them to decide which controls to subscribe.
                if (xmlFieldBehaviours != null)
                {
                    // The element is serialised back to text and handed to the helper, which
                    // builds the wrapper from that string.
                    FieldBehaviourWrapper = DynamicFieldsHelper.ConvertStringToFieldBehaviourWrapper(xmlFieldBehaviours.ToString());
                }

                // Conditions whose value contains bracketed text, such as "[Name]", are resolved
                // once here through InsertVariableFunct. The resolved text overwrites Value in
                // place, so later evaluations compare against it.
                FieldBehaviourWrapper.FieldBehaviours.ForEach(
                    f =>
                    {
                        // ToList materialises the filtered set before the loop changes Value, the
                        // property the filter reads.
                        foreach (var condition in f.Conditions.Where(c => !string.IsNullOrEmpty(c.Value) && Regex.IsMatch(c.Value, "\\[(.*?)\\]")).ToList())
                        {
                            ReplaceFromRunnerVariables(condition);
                        }
                    });

                // Custom mode passes -1 as the index; ordering on the canvas comes from TabIndex
                // instead of element position.
                foreach (var question in _configContainer.QuestionsBlock)
                {
                    switch (question.Name.LocalName)
                    {
                        case "TextBox":
                            var textBoxContainer = ReadXmlUIElements.ReadTextBoxXml(question, -1, _buttonConfig, customGui: true);
                            // The control is subscribed to ControlStateChanged only if some
                            // behaviour condition names it, so only referenced controls trigger
                            // re-evaluation.
                            AttachControlToEvent((IControlBehaviorChanged)textBoxContainer.UIControl);
                            uiElements.Add(textBoxContainer);
                            break;

                        case "ComboBox":
                            var comboBoxContainer = ReadXmlUIElements.ReadComboBoxXml(question, -1, _buttonConfig, customGui: true);
                            AttachControlToEvent((IControlBehaviorChanged)comboBoxContainer.UIControl);
                            uiElements.Add(comboBoxContainer);
                            break;

                        case "DatePicker":
                            var datePickerContainer = ReadXmlUIElements.ReadDatePickerXml(question, -1, _buttonConfig, customGui: true);
                            // For date pickers, the inner DatePickerControl is the behaviour-aware
                            // control, so it, rather than the DatePickerCollection wrapper, is
                            // subscribed.
                            AttachControlToEvent((IControlBehaviorChanged)(datePickerContainer.UIControl as DatePickerCollection)?.DatePickerControl);
                            uiElements.Add(datePickerContainer);
                            break;

                        case "CheckBox":
                            var checkBoxContainer = ReadXmlUIElements.ReadCheckBoxXml(question, _buttonConfig, true);
                            AttachControlToEvent((IControlBehaviorChanged)checkBoxContainer.UIControl);
                            uiElements.Add(checkBoxContainer);
                            break;

                        case "GroupBox":
                            // Group boxes are not subscribed; they can be driven by a behaviour
                            // but never trigger one.
                            uiElements.Add(ReadXmlUIElements.ReadGroupBoxXml(question, _buttonConfig));
                            break;

                        case "Image":
                            var imageContainer = ReadXmlUIElements.ReadImageXml(question);
                            if (imageContainer != null)
                                uiElements.Add(imageContainer);
                            break;

                        case "CheckListBox":
                            var checkListBoxContainer = ReadXmlUIElements.ReadCheckListBoxXml(question, -1, _buttonConfig, customGui: true);
                            AttachControlToEvent((IControlBehaviorChanged)checkListBoxContainer.UIControl);
                            uiElements.Add(checkListBoxContainer);
                            break;

                        case "TextBlock":
                            var textBlockContainer = ReadXmlUIElements.ReadTextBlockXml(question, -1, _buttonConfig, customGui: true);
                            if (textBlockContainer != null)
                                uiElements.Add(textBlockContainer);
                            break;

                        case "Button":
                            // The click callback captures the uiElements list itself, so when it
                            // runs it sees every container added after this button as well.
                            uiElements.Add(ReadXmlUIElements.ReadButtonXml(question, _buttonConfig, buttonTagData => OnButtonClick(buttonTagData, dialogProcessor, uiElements)));
                            break;
                    }
                }

                var canvas = new Canvas();

                // Containers are inserted in TabIndex order.
                foreach (var container in uiElements.OrderBy(u => u.TabIndex))
                {
                    // Date pickers are positioned through their inner control; containers whose
                    // control is not a FrameworkElement are skipped.
                    System.Windows.FrameworkElement element = container.UIControl is DatePickerCollection datePicker
                        ? datePicker.DatePickerControl
                        : container.UIControl as System.Windows.FrameworkElement;

                    if (element == null)
                        continue;

                    Canvas.SetLeft(element, container.Coordinates.X);
                    Canvas.SetTop(element, container.Coordinates.Y);

                    canvas.AddToCanvasWithOrdinal(element);
                }

                // Add contained controls for all group box elements in field behaviours
                foreach (var groupboxEl in uiElements.Where(u => u.UIControl is MyGroupBox))
                {
                    // A control counts as inside a group box when its rectangle lies fully within
                    // the box's rectangle. A NaN width or height is treated as 1, so a control at
                    // (20,30) with no set size becomes a 1x1 rectangle and lies inside a box at
                    // (10,10) of size 200x100.
                    var controlWithLinkedControls = groupboxEl.UIControl as IControlBehaviorChanged;
                    var variableName = controlWithLinkedControls?.VariableName;

                    double width = ((MyGroupBox)groupboxEl.UIControl).Width;
                    double height = ((MyGroupBox)groupboxEl.UIControl).Height;

                    var groupboxRect = new Rect(new Point(groupboxEl.Coordinates.X, groupboxEl.Coordinates.Y), new Size(width, height));

                    var containedControls = uiElements.Where(u =>
                    {
                        object uControl = u?.UIControl is DatePickerCollection datePickColl ? datePickColl.DatePickerControl : u?.UIControl;

                        // The group box itself is excluded by comparing variable names
                        // case-insensitively, which also excludes any other control sharing its
                        // name.
                        if (string.Equals(variableName, (uControl as IControlBehaviorChanged)?.VariableName, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }

                        var uElement = (System.Windows.FrameworkElement)(u.UIControl is DatePickerCollection datePick ? datePick.DatePickerControl : u.UIControl);

                        return groupboxRect.Contains(new Rect(new Point(u.Coordinates.X, u.Coordinates.Y),
                            new Size(
                                !double.IsNaN(uElement.Width) ? uElement.Width : 1d,
                                !double.IsNaN(uElement.Height) ? uElement.Height : 1d)));
                    }).Select(s => s.UIControl is DatePickerCollection dpc ? dpc.DatePickerControl as IControlBehaviorChanged : s.UIControl as IControlBehaviorChanged).Where(c => c != null).ToList();

                    // Only contained controls that have their own behaviour, with matching type
                    // and exact name, become linked. When nothing is contained, LinkedControls is
                    // left as it was.
                    if (containedControls.Any() && controlWithLinkedControls != null)
                        controlWithLinkedControls.LinkedControls = containedControls.Where(r => FieldBehaviourWrapper.FieldBehaviours.Any(b => b.FieldType == r.FieldType && string.Equals(b.FieldName, r.VariableName))).ToList();
                }

                foreach (var behaviour in FieldBehaviourWrapper.FieldBehaviours)
                {
                    // The control list is rebuilt for each behaviour and includes inner date
                    // picker controls, which the first Select skips.
                    var allControls = uiElements.Where(u => u.UIControl is IControlBehaviorChanged)
                        .Select(u => (IControlBehaviorChanged)u.UIControl).ToList();

                    //datepicker not implements IControlBehaviorChanged
                    allControls.AddRange(uiElements.Where(u => u.UIControl is DatePickerCollection).Select(u => (IControlBehaviorChanged)(u.UIControl as DatePickerCollection)?.DatePickerControl).ToList());

                    // The target is the first control matching the behaviour's field name
                    // case-insensitively and its field type; behaviours with no matching control
                    // are ignored.
                    var control = allControls.FirstOrDefault(c => c != null && string.Equals(c.VariableName, behaviour.FieldName, StringComparison.OrdinalIgnoreCase) && c.FieldType == behaviour.FieldType);

                    if (control != null)
                    {
                        // The control starts in the inverse state, which stays in force until its
                        // conditions are evaluated.
                        control.SetControlState(DynamicFieldsHelper.GetInverseBehaviourAction(behaviour.Action), BehaviorChangeType.IsLoading);

                        // Assignment rather than add means that if two behaviours target the same
                        // control, the later one's dependency list replaces the earlier one.
                        DictControlBehaviourChanged[control] = new List<IControlBehaviorChanged>();

                        foreach (var condition in behaviour.Conditions)
                        {
                            if (condition.FieldType == EnumFieldType.Variable)
                            {
                                // A variable condition stores a snapshot of the variable's current
                                // value, resolved from "[FieldName]". OnButtonClick later swaps in
                                // a new snapshot when that variable changes.
                                var variableTemplate = new VariableBehaviourTemplate(condition.FieldName, _buttonConfig.InsertVariableFunct.Invoke("[" + condition.FieldName + "]", false, true));
                                DictControlBehaviourChanged[control].Add(variableTemplate);
                            }
                            else
                            {
                                // Condition controls that cannot be found are left out of the
                                // list.
                                var controlDependOn = allControls.FirstOrDefault(c => string.Equals(c.VariableName, condition.FieldName, StringComparison.OrdinalIgnoreCase) && c.FieldType == condition.FieldType);

                                if (controlDependOn != null)
                                    DictControlBehaviourChanged[control].Add(controlDependOn);
                            }
                        }

                        // No need to setup field behaviours based not on control or variables
                        if (behaviour.Conditions.All(c => c.FieldType == EnumFieldType.Variable))
                        {
                            // Only behaviours whose conditions are all variables are evaluated
                            // now; any control condition leaves the inverse state until a
                            // dependency raises ControlStateChanged. All on an empty condition
                            // list is true, so a behaviour without conditions is also evaluated
                            // here.
                            bool shouldExecuteFirstAction =
                                DynamicFieldsHelper.EvaluateConditions(behaviour.Conditions,
                                    DictControlBehaviourChanged[control]);

                            control.SetControlState(shouldExecuteFirstAction ? behaviour.Action : DynamicFieldsHelper.GetInverseBehaviourAction(behaviour.Action), BehaviorChangeType.IsLoading);

                            // A group box passes the same resulting action to each control linked
                            // to it.
                            if (control is MyGroupBox && control.LinkedControls != null)
                            {
                                foreach (var linkedControl in control.LinkedControls)
                                {
                                    linkedControl.SetControlState(shouldExecuteFirstAction ? behaviour.Action : DynamicFieldsHelper.GetInverseBehaviourAction(behaviour.Action), BehaviorChangeType.IsLoading);
                                }
                            }
                        }
                    }
                }

                // The work is deferred to Loaded priority so that ActualWidth and ActualHeight
                // hold measured sizes. The canvas is then sized to the children's bounding box
                // plus 20. For example, children spanning X 10–210 and Y 5–105 give a 200x100 box
                // and a 220x120 canvas.
                canvas.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() =>
                {
                    var children =
                        canvas.Children.Cast<System.Windows.FrameworkElement>().Where(a =>
                            !GuiDesignerVm.ExcludedUiControlTypes.Contains(a.GetType()));

                    var rectangles = new List<Rect>();

                    foreach (var c in children)
                    {
                        // Left and top are truncated to whole numbers before the rectangles are
                        // built.
                        var minPoint = new Point((int)Canvas.GetLeft(c), (int)Canvas.GetTop(c));
                        var rect = new Rect(minPoint, new Size(c.ActualWidth, c.ActualHeight));
                        rectangles.Add(rect);
                    }

                    if (rectangles.Any())
                    {
                        var minRectangle = new
                            Rect(new Point(rectangles.Min(a => a.X), rectangles.Min(a => a.Y)),
                                new Point(rectangles.Max(a => a.X + a.Width),
                                    rectangles.Max(a => a.Y + a.Height)));

                        // The flag is set only when there is at least one measurable child, just
                        // before the canvas size changes.
                        dialogProcessor.CanDetachOnSizeChangedEvent = true;
                        canvas.Height = minRectangle.Height + 20;
                        canvas.Width = minRectangle.Width + 20;
                    }

                }));

                // Custom mode passes the built canvas along with the containers.
                dialogProcessor.ShowWinWithQuestions(uiElements, _configContainer.CustomAttributes, canvas);
            }

            return false;
        }

        /// <summary>
        /// Overwrites the condition's value with its variable-resolved text.
        /// </summary>
        private void ReplaceFromRunnerVariables(WhenCondition c)
        {
            c.Value = _buttonConfig.InsertVariableFunct.Invoke(c.Value, false, true);
        }

        /// <summary>
        /// Matches a condition by exact, case-sensitive field name and by field type.
        /// </summary>
        private void AttachControlToEvent(IControlBehaviorChanged control)
        {
            if (FieldBehaviourWrapper.FieldBehaviours.Any(b => b.Conditions.Any(c => string.Equals(c.FieldName, control.VariableName) && c.FieldType == control.FieldType)))
            {
                control.ControlStateChanged += Control_ControlStateChanged;
            }
        }

        /// <summary>
        /// Snapshots the variables, runs the configured click action, then either closes the window
        /// or re-evaluates behaviours whose variables changed and refreshes controls bound to input
        /// variables.
        /// </summary>
        private void OnButtonClick(Dictionary<string, string> buttonTagData, DialogWindowProcessor dialogProcessor, List<ConfigContainer> uiElements)
        {
            // A copy is taken so it can be compared with the values after the action runs.
            var variablesListPre = new Dictionary<string, string>(_buttonConfig.VariableVsdValue);

            if (buttonTagData.ContainsKey("OnClickAction"))
            {
                if (string.Equals(buttonTagData["OnClickAction"], "Execute Action", StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(buttonTagData["Action"]))
                    {
                        List<XElement> configElements;
                        try
                        {
                            // The Action entry holds XML whose child elements become the nested
                            // run's config elements. A parse failure or an empty element returns
                            // at once, which also skips PostClickAction and the refresh.
                            var xmpAction = XElement.Parse(buttonTagData["Action"]);
                            configElements = xmpAction?.Elements()?.ToList();
                        }
                        catch
                        {
                            return;
                        }

                        if (configElements != null)
                        {
                            if (!configElements.Any())
                                return;
                        }
                        else
                        {
                            return;
                        }

                        // When ValidateControls is true, a failed validation or variable
                        // population aborts the click; otherwise population runs and its result is
                        // ignored.
                        bool validateControls = false;
                        if (buttonTagData.ContainsKey("ValidateControls"))
                        {
                            bool.TryParse(buttonTagData["ValidateControls"], out validateControls);
                        }

                        if (validateControls)
                        {
                            if (!dialogProcessor.ValidateControls())
                                return;

                            if (!dialogProcessor.PopulateVariables())
                                return;
                        }
                        else
                        {
                            dialogProcessor.PopulateVariables();
                        }

                        if (string.Equals(buttonTagData["OnClickAction"], "Execute Action", StringComparison.OrdinalIgnoreCase))
                        {
                            // The nested run uses this button's name, terminal and variables but
                            // only the parsed action elements, and its parent type is the
                            // container type.
                            var runnerNested = new ButtonConfig
                            {
                                ButtonName = _buttonConfig.ButtonName,
                                TerminalInteraction = _buttonConfig.TerminalInteraction,
                                VariableVsdValue = _buttonConfig.VariableVsdValue,
                                IsForEachBody = _buttonConfig.IsForEachBody,
                                ParrentType = _configContainer.Type,
                                ConfigElements = configElements,
                                EasyMode = false
                            };

                            _buttonsVm.RunSmartButton(runnerNested);
                        }
                    }
                }
                else if (string.Equals(buttonTagData["OnClickAction"], "Run Other Button", StringComparison.OrdinalIgnoreCase))
                {
                    // Variables are populated first, and the result is ignored.
                    dialogProcessor.PopulateVariables();

                    if (!buttonTagData.ContainsKey("RunOtherButton"))
                        return;

                    try
                    {
                        // The RunOtherButton entry is XML whose text value is the target button
                        // name.
                        var buttonToRun = XElement.Parse(buttonTagData["RunOtherButton"]).Value;

                        // Personal configs are searched before office configs, by exact,
                        // case-sensitive name.
                        var runner = _buttonsVm.AllPersonalConfigs.FirstOrDefault(a => a.ButtonName == buttonToRun) ?? _buttonsVm.AllOfficeConfigs.FirstOrDefault(a => a.ButtonName == buttonToRun);

                        if (runner == null)
                        {
                            UIHelper.Instance.ShowMessageBox(
                                "Problem with run [" + buttonToRun + "] button.",
                                MessageBoxImage.Warning);

                            return;
                        }


                        _buttonsVm.RunSmartButton(runner);

                        // After the run, each of the runner's variables is copied into this
                        // button's variables, overwriting keys that already exist.
                        foreach (var vsdName in runner.VariableVsdValue.Select(a => a.Key).ToArray())
                        {
                            _buttonConfig.VariableVsdValue[vsdName] = runner.VariableVsdValue[vsdName];
                        }

                        if (runner.EasyMode)
                        {
                            // The window name is "SbWin" plus the letters and digits of the button
                            // name, so "My Button-2" gives "SbWinMyButton2".
                            var name = runner.ButtonName.Where(Char.IsLetterOrDigit).ToArray();
                            var windowName = "SbWin";

                            if (name.Any())
                                windowName += string.Join(string.Empty, name);

                            var canGo = false;

                            var window = UIHelper.Instance.GetSmartDialogWindow(windowName);

                            if (window != null)
                            {
                                window.Closed += (sender, args) =>
                                {
                                    canGo = true;
                                };

                                // Waits until that window closes. Each pass dispatches a 100 ms
                                // sleep at Background priority to the terminal window's
                                // dispatcher, and the Closed handler sets canGo to end the loop.
                                do
                                {
                                    UIHelper.Instance.CurrentSmartTerminalWindow.Dispatcher.Invoke(DispatcherPriority.Background, (Action)(() =>
                                    {
                                        System.Threading.Thread.Sleep(100);
                                    }));

                                } while (!canGo);
                            }

                        }

                    }
                    catch (Exception e)
                    {
                        // Any exception raised in this branch is shown with its full text instead
                        // of propagating.
                        UIHelper.Instance.ShowMessageBox("Problem with run button:\n" + e,
                            MessageBoxImage.Error);
                    }
                }
            }

            var closedWindow = false;
            if (buttonTagData.ContainsKey("PostClickAction"))
            {
                // Closing the window ends the click handling; no behaviour or control refresh
                // follows.
                if (string.Equals(buttonTagData["PostClickAction"], "Close Window", StringComparison.OrdinalIgnoreCase))
                {
                    closedWindow = true;

                    dialogProcessor.CloseWindow();
                }
            }

            if (closedWindow)
                return;

            var variablesListPost = new Dictionary<string, string>(_buttonConfig.VariableVsdValue);

            // Keeps keys present in both snapshots whose values differ by ordinal comparison; new
            // keys are not counted. Pre {A:1, B:2} and post {A:1, B:3, C:4} give {B:3}.
            var updatedVariablesList =
                variablesListPost.Where(entry => variablesListPre.ContainsKey(entry.Key) && !string.Equals(variablesListPre[entry.Key], variablesListPost[entry.Key])).ToDictionary(entry => entry.Key, entry => entry.Value);

            if (updatedVariablesList.Any())
            {
                // Selects the behaviour entries that read at least one changed variable.
                var controlsUsingUpdatedVariables = DictControlBehaviourChanged
                    .Where(s => s.Value.Any(v => v.FieldType == EnumFieldType.Variable && updatedVariablesList.ContainsKey(v.VariableName))).Distinct().ToArray();

                foreach (var controlDependOns in controlsUsingUpdatedVariables)
                {
                    for (int i = 0; i < controlDependOns.Value.Count; i++)
                    {
                        if (controlDependOns.Value[i].FieldType == EnumFieldType.Variable && updatedVariablesList.ContainsKey(controlDependOns.Value[i].VariableName))
                        {
                            // The stale snapshot is replaced inside the list stored in the
                            // dictionary, so this and every later evaluation see the new value.
                            controlDependOns.Value[i] = new VariableBehaviourTemplate(controlDependOns.Value[i].VariableName, updatedVariablesList[controlDependOns.Value[i].VariableName]);
                        }
                    }
                }


                // The change type marks this as a change rather than the initial load.
                CheckAndApplyControlState(controlsUsingUpdatedVariables, BehaviorChangeType.ControlStateChanged);
            }

            // Each control bound to an input variable re-resolves that variable and is updated
            // only when the result differs case-insensitively; a null button config yields an
            // empty string.
            foreach (var containerBlock in uiElements)
            {
                // Text boxes compare against the stored InputVariable value, then update both the
                // text and the stored value.
                if (containerBlock?.UIControl is ValidatedTextBox textBox && textBox.HasInputVariable)
                {
                    string inputVariableReturnValue = _buttonConfig?.InsertVariableFunct.Invoke(textBox.InputVariable.Key, false, false) ?? string.Empty;
                    if (!string.Equals(textBox.InputVariable.Value, inputVariableReturnValue, StringComparison.OrdinalIgnoreCase))
                    {
                        textBox.Text = inputVariableReturnValue;
                        textBox.InputVariable = new KeyValuePair<string, string>(textBox.InputVariable.Key, inputVariableReturnValue);
                    }
                }
                else if (containerBlock?.UIControl is MyTextBlock textBlock && textBlock.HasInputVariable)
                {
                    string inputVariableReturnValue = _buttonConfig?.InsertVariableFunct.Invoke(textBlock.InputVariable.Key, false, false) ?? string.Empty;

                    // Text blocks compare against their displayed content instead of a stored
                    // value.
                    if (!string.Equals(textBlock.Content.ToString(), inputVariableReturnValue, StringComparison.OrdinalIgnoreCase))
                    {
                        textBlock.Content = inputVariableReturnValue;
                    }
                }
                else if (containerBlock?.UIControl is ComboBoxWithComment comboWithComment && comboWithComment.HasInputVariable)
                {
                    string inputVariableReturnValue = _buttonConfig?.InsertVariableFunct.Invoke(comboWithComment.InputVariable.Key, false, false) ?? string.Empty;

                    if (!string.Equals(comboWithComment.InputVariable.Value, inputVariableReturnValue, StringComparison.OrdinalIgnoreCase))
                    {
                        // Items with IsCbItem false are removed from the end backwards, so
                        // RemoveAt does not shift indexes still to be visited. The list is then
                        // rebuilt from the new value.
                        var itemSource = (ObservableCollection<ComboBoxElements>)comboWithComment.ItemsSource;
                        for (int a = itemSource.Count - 1; a >= 0; a--)
                        {
                            if (!itemSource[a].IsCbItem)
                                itemSource.RemoveAt(a);
                        }

                        ReadXmlUIElements.GetComboBoxItemsSource(inputVariableReturnValue, comboWithComment.DisplayValue,
                            comboWithComment.ReturnValue,
                            bool.Parse(containerBlock.CustomAttributes["ReturnValueAsComment"]))
                            .ForEach(i => itemSource.Add(i));

                        comboWithComment.ItemsSource = itemSource;
                        // The SelectedIndex attribute is one-based, so "1" selects index 0. This
                        // attribute and ReturnValueAsComment must be present and parseable.
                        comboWithComment.RefreshCombo(int.Parse(containerBlock.CustomAttributes["SelectedIndex"]) - 1);

                        comboWithComment.InputVariable = new KeyValuePair<string, string>(comboWithComment.InputVariable.Key, inputVariableReturnValue);
                    }
                }
                else if (containerBlock?.UIControl is CheckListB checkListBox && checkListBox.HasInputVariable)
                {
                    string inputVariableReturnValue = _buttonConfig?.InsertVariableFunct.Invoke(checkListBox.InputVariable.Key, false, false) ?? string.Empty;

                    if (!string.Equals(checkListBox.InputVariable.Value, inputVariableReturnValue, StringComparison.OrdinalIgnoreCase))
                    {
                        checkListBox.InputVariable = new KeyValuePair<string, string>(checkListBox.InputVariable.Key, inputVariableReturnValue);
                        var custAttrs = containerBlock.CustomAttributes;

                        // The item source is rebuilt from the container's stored attributes, all
                        // of which must be present; the boolean ones must parse.
                        ReadXmlUIElements.SetItemSourceForCheckLb(inputVariableReturnValue,
                            bool.Parse(custAttrs["IsRadioButton"]),
                            bool.Parse(custAttrs["IsMandatory"]),
                            bool.Parse(custAttrs["SingleSelect"]),
                            custAttrs["Return"],
                            custAttrs["Display"],
                            bool.Parse(custAttrs["SelectDefaultAll"]),
                            checkListBox,
                            custAttrs["PreselectedItems"]);
                    }
                }
                else if (containerBlock?.UIControl is MyCheckbox checkBox)
                {
                    // The label and the checked state are refreshed independently.
                    if (checkBox.HasInputVariableLabel)
                    {
                        string inputVariableReturnValue = _buttonConfig?.InsertVariableFunct.Invoke(checkBox.InputVariableLabel.Key, false, false) ?? string.Empty;

                        if (!string.Equals(checkBox.Content.ToString(), inputVariableReturnValue, StringComparison.OrdinalIgnoreCase))
                        {
                            checkBox.Content = inputVariableReturnValue;
                        }
                    }

                    if (checkBox.HasInputVariableCheck)
                    {
                        // A value that does not parse as a boolean leaves the box unchecked.
                        bool.TryParse(_buttonConfig?.InsertVariableFunct.Invoke(checkBox.InputVariableCheck.Key, false, false) ?? string.Empty, out bool resultIsCheckedState);

                        checkBox.IsChecked = resultIsCheckedState;
                    }
                }
                else if (containerBlock?.UIControl is MyButton button && button.HasInputVariable)
                {
                    string inputVariableReturnValue = _buttonConfig?.InsertVariableFunct.Invoke(button.InputVariable.Key,
                                                          false, false) ??
                                                      string.Empty;

                    // Button captions compare against their displayed content.
                    if (!string.Equals(button.Content.ToString(), inputVariableReturnValue,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        button.Content = inputVariableReturnValue;
                    }
                }
            }
        }

        /// <summary>
        /// For each entry, finds the first behaviour for the key control (case-insensitive name
        /// plus type), evaluates it against the stored dependency list, and applies the action or
        /// its inverse. For group boxes it repeats this through linked controls recursively.
        /// </summary>
        private void CheckAndApplyControlState(IEnumerable<KeyValuePair<IControlBehaviorChanged, List<IControlBehaviorChanged>>> controlsToCheck, BehaviorChangeType behaviorChangeType)
        {
            foreach (var control in controlsToCheck)
            {
                var fieldBehaviour = FieldBehaviourWrapper.FieldBehaviours.FirstOrDefault(f => string.Equals(f.FieldName, control.Key.VariableName, StringComparison.OrdinalIgnoreCase) && f.FieldType == control.Key.FieldType);

                if (fieldBehaviour != null)
                {
                    var action = DynamicFieldsHelper.EvaluateConditions(fieldBehaviour.Conditions, control.Value) ? fieldBehaviour.Action : DynamicFieldsHelper.GetInverseBehaviourAction(fieldBehaviour.Action);

                    control.Key.SetControlState(action, behaviorChangeType);

                    if (control.Key is MyGroupBox && control.Key.LinkedControls.Count > 0)
                    {
                        foreach (var linkedControl in control.Key.LinkedControls)
                        {
                            linkedControl.SetControlState(action, behaviorChangeType);

                            // The query is lazy and is enumerated inside the recursive call, which
                            // re-checks every control whose conditions read the linked control.
                            var linkedControlsToCheck = DictControlBehaviourChanged.Where(s => s.Value.Any(v => v == linkedControl));

                            CheckAndApplyControlState(linkedControlsToCheck, behaviorChangeType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates every behaviour whose dependency list holds the sender by reference,
        /// passing on the change type from the event.
        /// </summary>
        private void Control_ControlStateChanged(object sender, BehaviourChangeArgs e)
        {
            var controlsToCheck = DictControlBehaviourChanged.Where(s => s.Value.Any(v => v == (sender as IControlBehaviorChanged)));

            CheckAndApplyControlState(controlsToCheck, e.BehaviourChangeType);
        }
    }
}
