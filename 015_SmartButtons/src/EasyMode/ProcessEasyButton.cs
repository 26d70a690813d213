/*
 * Builds a WPF input form from a button configuration, or runs the configuration at once when no
 * input row results. The parsed elements are grouped into rows by EasyModeHelper.SplitUiEleByBr.
 * Input controls are placed into horizontal rows docked inside a scrollable DockPanel. Action
 * elements are wrapped as delegates in their container's UIControl, while ForEach and
 * BenchmarkPerPax elements act during the build itself, and an Exit element aborts. When a form is
 * shown, an older window of the same derived name is closed, a footer is added, and Execute or
 * Enter validates through RuleValidator before buttonZatwierdzEasyMode_Click runs and its result
 * is stored in mainVm.AllLinesFromTeControl.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.Rules;
using SmartButtons.View;
using SmartButtons.ViewModels;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData.Factory;

namespace SmartButtons.EasyMode
{
    /// <summary>
    /// Holds one constant and the single entry point ProcessEasyMode, with no other state.
    /// </summary>
    internal static class ProcessEasyButton
    {
        /// <summary>
        /// Prefix for per-button window names: the button name's letters and digits are appended,
        /// so a button named "Fare Quote-1" gets the window name SbWinFareQuote1 and can be found
        /// again by that name.
        /// </summary>
        internal const string EasyModeWindowName = "SbWin";
        
        /// <summary>
        /// On return, win is the new dialog when a form was built, and null after Exit, after
        /// cancellation, or when no row had a visible control and the config was executed directly.
        /// </summary>
        internal static void ProcessEasyMode(ButtonConfig config, ButtonsVm mainVm, out ISmartDialogWindow win)
        {
            // Set first so the Exit return, the cancel return and the no-form path all hand back
            // null; only the window creation below assigns it.
            win = null;
            try
            {
                // Captured once and used by the ShowMessage delegate, whereas the other delegates
                // read CurrentTEControl again when they run.
                var te = UIHelper.Instance.CurrentTEControl;

                // xElements is the flat list of parsed containers; it is used again at the end to
                // collect the controls that take part in validation.
                var xElements = XmlElementsParser.ReadAllXElementsFromConfig(config);
                // Each inner list becomes one candidate row panel, in order.
                var allSplittedUiEleConfigs =
                    EasyModeHelper.SplitUiEleByBr(
                        xElements);

                // Decides at the end between showing a form and executing the config immediately
                // with no window.
                var anyRowShown = false;

                // Outer vertical stack: the scroll area goes in first, and the footer with the
                // buttons is appended below it later.
                var stackPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                };

                // Rows are docked to the top; with LastChildFill the last row added stretches over
                // the space that is left.
                var dock = new DockPanel {MinWidth = 355, Margin = new Thickness(10, 10, 10, 0), LastChildFill = true};

                // The form's scrollable area is capped at 60% of the current screen's working
                // height, for example 624 px on a 1040 px working area, beyond which a vertical
                // scrollbar appears.
                var screenHeight = UIHelper.CurrentScreen.WorkingArea.Height;
                var myScroll = new ScrollViewer
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    MaxHeight = screenHeight * 0.6,
                    Content = dock
                };

                stackPanel.Children.Add(myScroll);

                // Gives row panels and borders distinct names (sp0, border0, sp1, ...); it
                // advances for every row, even one that is not added, so numbers can skip.
                var indexElement = 0;
                // Checked at each loop level and after the loop; when set, the config is cleared
                // and no window is returned.
                var cancelProcess = false;

                foreach (var eleInConfig in allSplittedUiEleConfigs)
                {
                    if (cancelProcess) break;

                    // One horizontal panel per row; it reaches the form only if a visible control
                    // is put into it or into a ForEach row.
                    var sp = new StackPanel
                    {
                        Name = "sp" + indexElement,
                        Orientation = Orientation.Horizontal
                    };

                    // Set when any visible control is placed, including controls in ForEach rows,
                    // so a row holding only a ForEach still adds its own panel.
                    var hasUIControl = false;
                    foreach (var ele in eleInConfig)
                    {
                        if (cancelProcess) break;

                        // Action types are not run here: each is stored as a delegate in
                        // ele.UIControl, replacing the parsed value, and the containers are later
                        // passed to buttonZatwierdzEasyMode_Click.
                        if (ele.Type == ControlType.ShowMessage.ToString())
                        {
                            Action actionShowMessage = () =>
                            {
                                // Variables are substituted when the delegate runs, not while the
                                // form is built, and the text is split on ';', so "A;B" becomes
                                // two lines.
                                var linesToShow =
                                    config.InsertVariableFunct(ele.Value, true)
                                        .Split(new[] {';'}).ToList();
                                // IfShowInTerminal selects output in the terminal control, in a
                                // new tab when InNewTab is set, instead of a message box.
                                if (ele.IfShowInTerminal)
                                {
                                    linesToShow.ShowHostResponseLinesInTEControl(te, ele.InNewTab);
                                }
                                else
                                {
                                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message",
                                        linesToShow.ToList(), MessageBoxImage.Information);
                                }
                            };
                            ele.UIControl = actionShowMessage;
                        }
                        else if (ControlType.Exit.EqualsToString(ele.Type, true))
                        {
                            config.Clear();
                            config.CancelProcesing = true;
                            win = null;
                            return;
                        }
                        else if (ele.Type == ControlType.RunExe.ToString())
                        {
                            // Starts ele.Name with ele.Value as arguments and without the shell;
                            // the process handle is disposed at once and not waited on, and a
                            // start failure is shown as an error message instead of propagating.
                            Action actionRunExe = () =>
                            {
                                try
                                {
                                    var startInfo = new ProcessStartInfo
                                    {
                                        CreateNoWindow = false,
                                        UseShellExecute = false,
                                        FileName = ele.Name,
                                        WindowStyle = ProcessWindowStyle.Hidden,
                                        Arguments = ele.Value
                                    };
                                    using (Process.Start(startInfo))
                                    {
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Error);
                                }
                            };
                            ele.UIControl = actionRunExe;
                        }
                        else if (ele.Type == ControlType.RunOtherButton.ToString())
                        {
                            // Personal buttons are searched before office buttons by exact name;
                            // when neither has the name, this element gets no delegate and
                            // processing moves on to the next element.
                            var buttonConfigToRun = mainVm.AllPersonalConfigs.FirstOrDefault(a =>
                                                        a.ButtonName == ele.Value)
                                                    ?? mainVm.AllOfficeConfigs.FirstOrDefault(a =>
                                                        a.ButtonName == ele.Value);
                            if (buttonConfigToRun == null) continue;

                            Action actionRunOtherButton = () =>
                            {
                                // Runs the other button first; if that button is itself easy-mode,
                                // the delegate then blocks until that button's form is closed.
                                mainVm.RunSmartButton(buttonConfigToRun, false);

                                if (buttonConfigToRun.EasyMode)
                                {
                                    // Builds the same window name this method gives that button's
                                    // form, so its window can be looked up.
                                    var alphaNumName = buttonConfigToRun.ButtonName
                                        .Where(Char.IsLetterOrDigit).ToArray();
                                    
                                    var easyModeWindowName = EasyModeWindowName;
                                    
                                    if(alphaNumName.Any())
                                        easyModeWindowName += new string(alphaNumName);


                                    // canGo flips only in the nested window's Closed handler;
                                    // until then the loop calls Dispatcher.Invoke at Background
                                    // priority with a 10 ms sleep, so queued higher-priority work
                                    // such as input to the nested form is processed while this
                                    // delegate waits.
                                    var canGo = false;
                                    var nestedEasyModeWin = UIHelper.Instance.GetSmartDialogWindow(easyModeWindowName);
                                    if (nestedEasyModeWin != null)
                                    {
                                        nestedEasyModeWin.Closed += (sender, args) =>
                                        {
                                            canGo = true;
                                        };
                                        while (canGo == false)
                                        {
                                            UIHelper.Instance.CurrentSmartTerminalWindow.Dispatcher.Invoke(
                                                DispatcherPriority.Background,
                                                new Action(delegate { System.Threading.Thread.Sleep(10); }));
                                        }  
                                    }
                                    else
                                    {
                                        // When no form for that button is open, its
                                        // CancelProcesing flag is reset to false.
                                        buttonConfigToRun.CancelProcesing = false;
                                    }
                                }
                            };
                            ele.UIControl = actionRunOtherButton;
                        }
                        else if (ele.Type == ControlType.RunCommand.ToString())
                        {
                            // Always returns false. The non-standard path sends through the
                            // connection's CommunicationFactory and handles history, display,
                            // ResponseAll and the booking refresh here; the standard path only
                            // hands the command to CoreHelper.SendHostCommand.
                            Func<bool> actionRunCommand = () =>
                            {
                                var command = config.InsertVariableFunct(ele.RunCommand.Command,
                                    canUseOnlyPrecalculateVariables: false);
                                if (!ele.RunCommand.StandardCommand)
                                {
                                    var allLines =
                                        ((CommunicationFactory) UIHelper.Instance.CurrentTEControl.Connection
                                            .CommunicationFactory)
                                        .SendTerminalCommand(command);
                                    // The raw response is stored first and may be replaced below
                                    // when ResponseAll is set.
                                    mainVm.AllLinesFromTeControl = allLines;

                                    UIHelper.Instance.CurrentTEControl.AddToCommandHistory(command);
                                    
                                    if (!ele.RunCommand.RunInBackground)
                                    {
                                        // For the command MD, compared without case, ClearScreen
                                        // is set to false on the element itself, so the change
                                        // also holds for later runs of this delegate.
                                        if (command.Equals("MD", StringComparison.OrdinalIgnoreCase))
                                            ele.RunCommand.ClearScreen = false;

                                        allLines.ToList().ShowHostResponseLinesInTEControl(
                                            UIHelper.Instance.CurrentTEControl,
                                            ele.RunCommand.ClearScreen);
                                    }

                                    // With ResponseAll, the lines currently in the terminal are
                                    // read back and passed through ResponseAllStandard, replacing
                                    // the stored response.
                                    if (ele.RunCommand.ResponseAll)
                                    {
                                        var linesFromTerminal =
                                            UIHelper.Instance.GetLinesFromTerminal(
                                                UIHelper.Instance.CurrentTEControl);
                                        mainVm.AllLinesFromTeControl =
                                            ResponseAllClass.ResponseAllStandard(linesFromTerminal);
                                    }
                                    
                                    // The current booking file is fetched again unless
                                    // WithoutRefreshPnrViewer is set.
                                    if (!ele.RunCommand.WithoutRefreshPnrViewer)
                                        PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance
                                            .CurrentTEControl.Connection);
                                }
                                else
                                {
                                    CoreHelper.Instance.SendHostCommand(command,
                                        UIHelper.Instance.CurrentTEControl);
                                }
                                return false;
                            };
                            ele.UIControl = actionRunCommand;
                        }
                        else if (ele.Type == ControlType.TextBlock.ToString())
                        {
                            // Input controls were already built by the parser and stored in
                            // UIControl; here they are only placed into the current row.
                            var myTextBlock = ele.UIControl as MyTextBlock;
                            sp.Children.Add(myTextBlock);

                            hasUIControl = true;
                        }
                        else if (ele.Type == ControlType.TextBox.ToString())
                        {
                            // TextBox, ComboBox and DatePicker controls are added only when the
                            // cast succeeds, and each is centred vertically within the row.
                            var myTb = ele.UIControl as ValidatedTextBox;

                            if (myTb != null)
                            {
                                myTb.VerticalAlignment = VerticalAlignment.Center;

                                sp.Children.Add(myTb);

                                hasUIControl = true;
                            }
                        }
                        else if (ele.Type == ControlType.ComboBox.ToString())
                        {
                            var myCb = ele.UIControl as ComboBoxWithComment;

                            if (myCb != null)
                            {
                                myCb.VerticalAlignment = VerticalAlignment.Center;

                                sp.Children.Add(myCb);

                                hasUIControl = true;
                            }
                        }
                        else if (ele.Type == ControlType.DatePicker.ToString())
                        {
                            // Only the inner DatePickerControl of the DatePickerCollection is
                            // placed into the row.
                            var myDateControl = ele.UIControl as DatePickerCollection;
                            var myDp = myDateControl?.DatePickerControl;
                            
                            if (myDp != null)
                            {
                                myDp.VerticalAlignment = VerticalAlignment.Center;

                                sp.Children.Add(myDp);

                                hasUIControl = true;
                            }
                        }
                        else if (ele.Type == ControlType.ForEach.ToString())
                        {
                            // An exception anywhere in the ForEach block is shown in a message
                            // box, and processing goes on with the next element of the row.
                            try
                            {
                                // When a list string is given, variables are substituted and it is
                                // split on ',' or ';'. Only the whole string is trimmed, so "LON,
                                // PAR;NYC" gives "LON", " PAR" and "NYC".
                                if (!string.IsNullOrEmpty(ele.ForEachEle.ElementsString))
                                {
                                    ele.ForEachEle.ElementsString = config.InsertVariableFunct(ele.ForEachEle.ElementsString);
                                    ele.ForEachEle.ElementsList = new List<string>(ele.ForEachEle.ElementsString.Trim().Split(new[] { ',', ';' }));
                                }

                                // Each item produces its own row panel, sp2, built from a fresh
                                // copy of the action templates.
                                foreach (var item in ele.ForEachEle.ElementsList)
                                {
                                    if (cancelProcess) break;

                                    var sp2 = new StackPanel
                                    {
                                        Name = "sp2" + 0,
                                        Orientation = Orientation.Horizontal
                                    };

                                    // Templates are deep-copied by serializing and re-parsing, so
                                    // replacing placeholders for one item leaves ActionXElements
                                    // unchanged for the next item.
                                    var tempStringList = new List<string>();
                                    var tempActionsList = new List<XElement>();

                                    ele.ForEachEle.ActionXElements.ForEach(xElement => { tempStringList.Add(xElement.ToString()); });
                                    tempStringList.ForEach(c => { tempActionsList.Add(XElement.Parse(c)); });
                                    foreach (var xElement1 in tempActionsList)
                                    {
                                        // [@], [@key] and [@value] are all replaced by the same
                                        // item, in the element text and in every attribute; with
                                        // item "LON", "X[@]Y" becomes "XLONY". Assigning Value
                                        // replaces any child nodes with plain text.
                                        xElement1.Value = xElement1.Value.Replace("[@]", item).Replace("[@key]", item)
                                            .Replace("[@value]", item);
                                        xElement1.Attributes().ToList().ForEach(f => { f.Value = f.Value.Replace("[@]", item).Replace("[@key]", item).Replace("[@value]", item); });
                                    }

                                    if (tempActionsList.Any())
                                    {
                                        // A temporary config copies the name, terminal interaction
                                        // and VariableVsdValue and forces EasyMode, so the parser
                                        // turns the substituted elements into containers.
                                        foreach (var eleFe in XmlElementsParser.ReadAllXElementsFromConfig(new ButtonConfig
                                        {
                                            ButtonName = config.ButtonName,
                                            TerminalInteraction = config.TerminalInteraction,
                                            ConfigElements = tempActionsList,
                                            EasyMode = true,
                                            VariableVsdValue = config.VariableVsdValue
                                        }))
                                        {
                                            if (cancelProcess) break;

                                            // Each parsed container is recorded on the ForEach
                                            // element as a Type and UIControl pair.
                                            ele.UIControlList.Add(new UIControlsCollection
                                            { Type = eleFe.Type, UIControl = eleFe.UIControl });

                                            // Unlike top-level actions, ForEach actions run
                                            // immediately while the form is being built. Each
                                            // RunCommand result overwrites AllLinesFromTeControl,
                                            // so the last command's result is the one kept.
                                            if (eleFe.Type == ControlType.RunCommand.ToString())
                                            {
                                                var command = config.InsertVariableFunct(eleFe.RunCommand.Command,
                                                    canUseOnlyPrecalculateVariables: false);

                                                mainVm.AllLinesFromTeControl =
                                                    Helper.RunCommand(command, null, true);
                                            }
                                            else if (eleFe.Type == ControlType.ShowMessage.ToString())
                                            {
                                                // The value is written to the terminal as it stands,
                                                // without variable substitution or splitting on ';'.
                                                UIHelper.Instance.ShowMessageInTerminal(eleFe.Value, UIHelper.Instance.CurrentTEControl);
                                            }
                                            else if (eleFe.Type == ControlType.RunExe.ToString())
                                            {
                                                // The program is started immediately, with the same
                                                // settings and error handling as the deferred
                                                // RunExe.
                                                try
                                                {
                                                    var startInfo = new ProcessStartInfo
                                                    {
                                                        CreateNoWindow = false,
                                                        UseShellExecute = false,
                                                        FileName = eleFe.Name,
                                                        WindowStyle = ProcessWindowStyle.Hidden,
                                                        Arguments = eleFe.Value
                                                    };
                                                    using (Process.Start(startInfo))
                                                    {
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Error);
                                                }
                                            }
                                            else if (eleFe.Type == ControlType.RunOtherButton.ToString())
                                            {
                                                // Personal buttons take priority over office
                                                // buttons; a name that is not found is skipped.
                                                var buttonFeToRun = mainVm.AllPersonalConfigs.FirstOrDefault(a =>
                                                                        a.ButtonName == eleFe.Value)
                                                                    ?? mainVm.AllOfficeConfigs.FirstOrDefault(a =>
                                                                        a.ButtonName == eleFe.Value);
                                                // The other button runs at once, and there is no
                                                // wait for a nested easy-mode form here.
                                                if (buttonFeToRun != null)
                                                    mainVm.RunSmartButton(buttonFeToRun, false);
                                            }
                                            else if (eleFe.Type == ControlType.TextBlock.ToString())
                                            {
                                                // Input controls from ForEach go into the item's own
                                                // row, sp2, not into the outer row.
                                                var myTxt = eleFe.UIControl as MyTextBlock;
                                                sp2.Children.Add(myTxt);
                                                hasUIControl = true;
                                            }
                                            else if (eleFe.Type == ControlType.TextBox.ToString())
                                            {
                                                var myTb = eleFe.UIControl as ValidatedTextBox;

                                                if (myTb != null)
                                                {
                                                    myTb.VerticalAlignment = VerticalAlignment.Center;

                                                    sp2.Children.Add(myTb);

                                                    hasUIControl = true;
                                                }
                                            }
                                            else if (eleFe.Type == ControlType.ComboBox.ToString())
                                            {
                                                var myCb = eleFe.UIControl as ComboBoxWithComment;

                                                if (myCb != null)
                                                {
                                                    myCb.VerticalAlignment = VerticalAlignment.Center;

                                                    sp2.Children.Add(myCb);

                                                    hasUIControl = true;
                                                }
                                            }
                                            else if (eleFe.Type == ControlType.DatePicker.ToString())
                                            {
                                                var myDateControl = eleFe.UIControl as DatePickerCollection;
                                                var myDp = myDateControl?.DatePickerControl;

                                                if (myDp != null)
                                                {
                                                    myDp.VerticalAlignment = VerticalAlignment.Center;

                                                    sp2.Children.Add(myDp);

                                                    hasUIControl = true;
                                                }
                                            }
                                        }
                                    }

                                    // The row is docked to the top and added with no margin,
                                    // unlike the top-level rows.
                                    DockPanel.SetDock(sp2, Dock.Top);
                                    dock.Children.Add(sp2);
                                }
                            }
                            catch (Exception exxx)
                            {
                                // The message includes the full exception text.
                                UIHelper.Instance.ShowMessageBox(
                                    "Problem occurred when processing ForEach method:\n" + exxx, MessageBoxImage.Error);
                            }
                            
                        }
                        else if (ele.Type == ControlType.BenchmarkPerPax.ToString())
                        {
                            // Runs while the form is built. On failure a message is shown and the
                            // break skips the rest of this row's elements, but later rows are
                            // still processed.
                            if (!ForMelsavel.RunBenchmarkMelsavel(ele.Value))
                            {
                                UIHelper.Instance.ShowMessageBox(
                                    "Check lowest price per pax is not possible. Probably there is no passenger or segment in current reservation :(",
                                    MessageBoxImage.Information);
                                break;
                            }
                        }
                    }
                    // Rows without any visible control are not added to the form.
                    if (hasUIControl)
                    {
                        // Borders are used only when more than one row consists purely of input
                        // types; a row that is empty counts too, since All is true for an empty
                        // list. With two such rows every shown row is framed, and with one or
                        // none, rows get only a bottom margin.
                        if (allSplittedUiEleConfigs.Count(
                                a =>
                                    a.All(b => b.Type == ControlType.TextBlock.ToString() ||
                                               b.Type == ControlType.TextBox.ToString() ||
                                               b.Type == ControlType.DatePicker.ToString() ||
                                               b.Type == ControlType.ComboBox.ToString())) > 1)
                        {
                            var border = new Border
                            {
                                Name = "border" + indexElement,
                                Margin = new Thickness(0, 0, 0, 5),
                                BorderBrush = Helper.ConvertStringToBrush("#FF0C3B55"),
                                BorderThickness = new Thickness(2),
                                Padding = new Thickness(5),
                                Child = sp
                            };
                            DockPanel.SetDock(border, Dock.Top);
                            dock.Children.Add(border);
                        }
                        else
                        {
                            sp.Margin = new Thickness(0, 0, 0, 5);
                            DockPanel.SetDock(sp, Dock.Top);
                            dock.Children.Add(sp);
                        }

                        anyRowShown = true;
                    }

                    indexElement++;
                }

                // Same outcome as an Exit element: config cleared and flagged, and no window.
                if (cancelProcess)
                {
                    config.Clear();
                    config.CancelProcesing = true;
                    win = null;
                    return;
                }
                
                if (anyRowShown)
                {
                    // Derives this button's window name as described for the prefix; a name with
                    // no letters or digits leaves just SbWin.
                    var alphaNumName = config.ButtonName.Where(Char.IsLetterOrDigit).ToArray();

                    var easyModeWindowName = EasyModeWindowName;
                    if (alphaNumName.Any())
                        easyModeWindowName += new string(alphaNumName);
                    
                    // Closing any existing window with this name keeps at most one form per button
                    // name.
                    var easyModeWin = UIHelper.Instance.GetSmartDialogWindow(easyModeWindowName);
                    easyModeWin?.Close();

                    // win is assigned here, so any later exception still returns this window to
                    // the caller.
                    var newEasyModeWin = win = UIHelper.Instance.CreateNewSmartDialogWindow(easyModeWindowName);

                    // Once loaded, the text in the first ValidatedTextBox is selected and every
                    // TextBox in the owner window is switched to upper-case input.
                    newEasyModeWin.Loaded += (sender, eventArgs) =>
                    {
                        var w = UIHelper.Instance.GetOwnerWindow(newEasyModeWin);
                        var firstTextBox = w.FindChildByType<ValidatedTextBox>();
                        firstTextBox?.SelectAll();
                        foreach (var myTextBoxControl in w.ChildrenOfType<TextBox>())
                            myTextBoxControl.CharacterCasing = CharacterCasing.Upper;
                    };

                    newEasyModeWin.MinWidth = 355;
                    newEasyModeWin.Title = "Command form";

                    var footerPanel = new EasyModeFooter
                    {
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(10)
                    };

                    // Only containers whose UIControl implements INotifyValidationChanged are
                    // watched by the validator.
                    var listWithValidationSupportContainers = xElements
                        .Where(a => a.UIControl is INotifyValidationChanged)
                        .Select(a => a.UIControl as INotifyValidationChanged).ToList();

                    var ruleValidator = new RuleValidator(listWithValidationSupportContainers);

                    // The Execute button's enabled state follows each validity change the
                    // validator reports.
                    ruleValidator.ValidationChanged += (s, a) =>
                    {
                        footerPanel.ExecuteButton.IsEnabled = a.IsValid;
                    };

                    stackPanel.Children.Add(footerPanel);

                    // Closes the window that holds the Cancel button and returns focus to the
                    // terminal control.
                    footerPanel.CancelButton.Click += (t, y) =>
                    {
                        var btnOpenDynWin = t as Button;
                        if (btnOpenDynWin == null) return;
                        var pWindow = btnOpenDynWin.GetParentWindow();
                        pWindow?.Close();

                        UIHelper.Instance.SetFocusToTEControl(UIHelper.Instance.CurrentTEControl);
                    };

                    var objClickZatw = new Tuple<List<List<ConfigContainer>>, ISmartDialogWindow>(
                        allSplittedUiEleConfigs, newEasyModeWin);
                    footerPanel.ExecuteButton.Tag = objClickZatw;
                    // Every control is validated before submitting; when any rule fails, nothing
                    // is sent and the stored lines stay as they were.
                    footerPanel.ExecuteButton.Click += (sender, eventArgs) =>
                    {
                        ruleValidator.ValidateAllControls();
                        if (ruleValidator.IsValid)
                            mainVm.AllLinesFromTeControl =
                                EasyModeHelper.buttonZatwierdzEasyMode_Click(allSplittedUiEleConfigs, newEasyModeWin,
                                    config);
                    };

                    // Escape closes the form and refocuses the terminal; Return submits with the
                    // same validation as the Execute button.
                    newEasyModeWin.KeyDown += (sender, arg) =>
                    {
                        if (arg.Key == Key.Escape)
                        {
                            newEasyModeWin.Close();
                            UIHelper.Instance.SetFocusToTEControl(UIHelper.Instance.CurrentTEControl);
                        }

                        if (arg.Key == Key.Return)
                        {
                            ruleValidator.ValidateAllControls();

                            if (ruleValidator.IsValid)
                                mainVm.AllLinesFromTeControl =
                                    EasyModeHelper.buttonZatwierdzEasyMode_Click(allSplittedUiEleConfigs, newEasyModeWin,
                                        config);
                        }
                    };

                    // The window sizes to its content, and the scroll viewer's height cap keeps
                    // tall forms within the screen.
                    newEasyModeWin.SizeToContent = SizeToContent.WidthAndHeight;

                    newEasyModeWin.Content = stackPanel;
                    // A failure to show the window is reported, and win still refers to the
                    // created window.
                    try
                    {
                        newEasyModeWin.Show();
                    }
                    catch (Exception exw)
                    {
                        UIHelper.Instance.ShowMessageBox(exw.ToString(), MessageBoxImage.Error);
                    }
                }
                else
                {
                    // With no visible row there is nothing to enter, so the rows are submitted at
                    // once with a null window.
                    mainVm.AllLinesFromTeControl =
                        EasyModeHelper.buttonZatwierdzEasyMode_Click(allSplittedUiEleConfigs, null, config);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the form is shown with its full text and not
                // rethrown.
                UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Error);
            }
        }
    }
}
