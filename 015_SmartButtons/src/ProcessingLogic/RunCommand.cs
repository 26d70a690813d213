/*
 * Runs one terminal command configured on a button element and returns the screen lines it
 * produced through the out parameter. Before sending, it may focus a chosen output window. It then
 * takes one of three paths: a background send on the stored connection, a standard host command
 * read back from the terminal, or a send that gathers all response pages. _galConnection is kept
 * between calls on the same instance and is replaced only after a new tab is opened on the last
 * path. The return value is true only when the user aborts at the window-limit prompt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SmartButtons.Classes;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace SmartButtons.ProcessingLogic
{
    internal class RunCommand
    {
        private readonly SmartButtons.Models.ButtonConfig _buttonConfig;
        private readonly SmartButtons.Models.ConfigContainer _configContainer;
        private SessionedCommunicationFactory _galConnection;

        public RunCommand(SmartButtons.Models.ButtonConfig buttonConfig, SmartButtons.Models.ConfigContainer configContainer)
        {
            _buttonConfig = buttonConfig;
            _configContainer = configContainer;
        }

        /// <summary>
        /// allLinesFromTeControl stays null on the background path and when the user aborts.
        /// </summary>
        internal bool ProcessRunCommand(List<SmartButtons.Models.ConfigContainer> allConfigElements, out ReadOnlyCollection<string> allLinesFromTeControl)
        {
            allLinesFromTeControl = null;
            bool isInFlexWindow = SmartButtons.Classes.Helper.IsSmartPointFlexStyle();
            string cmdTerminal = SmartButtons.Classes.Helper.InsertVariableToString(_configContainer.RunCommand.Command, false, _buttonConfig, true);
            int outputWindowFirstNumber = _configContainer.RunCommand.OutputWindowFirstNumber;
            int outputWindowSecondNumber = _configContainer.RunCommand.OutputWindowSecondNumber;

            // Zero skips focusing. Outside the flex view each output window spans two terminals,
            // so window 3 maps to terminal 6 when the second number is 2 and to terminal 5
            // otherwise; in the flex view the first number is used as is.
            if (outputWindowFirstNumber != 0)
            {
                GoToCurrentTE.Execute(null, null);
                if (isInFlexWindow)
                {
                    UIHelper.Instance.SetFocusToTerminal(outputWindowFirstNumber);
                }
                else
                {
                    if (outputWindowSecondNumber == 2)
                    {
                        UIHelper.Instance.SetFocusToTerminal(outputWindowFirstNumber * 2);
                    }
                    else
                    {
                        UIHelper.Instance.SetFocusToTerminal((outputWindowFirstNumber * 2) - 1);
                    }
                }
            }

            // The connection is taken once from the terminal in focus at first use and is then
            // reused on later calls, unless a non-standard step opens a new terminal.
            if (_galConnection == null)
            {
                _galConnection = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            }

            // A following SetStringBlock clears all three flags, so the command runs in the
            // current window on the last path and returns its lines; the shared configuration
            // object keeps the cleared flags. If this element isn't in the list, IndexOf gives -1
            // and the first element is checked instead.
            int currentElementIndex = allConfigElements.IndexOf(_configContainer) + 1;
            if (allConfigElements.Count > currentElementIndex)
            {
                if (allConfigElements[currentElementIndex].Type == "SetStringBlock")
                {
                    _configContainer.RunCommand.RunInBackground = false;
                    _configContainer.RunCommand.StandardCommand = false;
                    _configContainer.RunCommand.InNewTab = false;
                }
            }

            if (_configContainer.RunCommand.RunInBackground)
            {
                // No lines are read back on this path.
                _galConnection.SendTerminalCommand(cmdTerminal);
            }
            else if (_configContainer.RunCommand.StandardCommand)
            {
                if (_configContainer.RunCommand.InNewTab && !isInFlexWindow)
                {
                    UIHelper.Instance.SetFocusToCurrentTEControl();
                    NewTerminalTab.Execute(null, null);
                }
                else
                {
                    // A new window is attempted only in the flex view with InNewTab set. If none
                    // can be added, the user chooses, and the default No ends the script by
                    // returning true.
                    if (_configContainer.RunCommand.InNewTab & isInFlexWindow && !SmartButtons.Classes.Helper.AddNewFlexTerminalWindow())
                    {
                        if (UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons script is opening new Window for each terminal command." + Environment.NewLine +
                            "Maximum number of Windows in Smartpoint FlexWindows view has been reached." + Environment.NewLine +
                            "Click: 'Yes' if you want to proceed with the script in current window or 'No' if you want to abort the script.",
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
                        {
                            return true;
                        }
                    }
                }

                CoreHelper.Instance.SendHostCommand(cmdTerminal, UIHelper.Instance.CurrentTEControl, true, true);
                // DoEvents lets the terminal show the response before its lines are read.
                CoreHelper.Instance.DoEvents();
                ReadOnlyCollection<string> allLines = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl);
                allLinesFromTeControl = _configContainer.RunCommand.ResponseAll ? SmartButtons.Classes.ResponseAllClass.ResponseAllStandard(allLines) : allLines;
            }
            else
            {
                if (_configContainer.RunCommand.InNewTab && !isInFlexWindow)
                {
                    UIHelper.Instance.SetFocusToCurrentTEControl();
                    NewTerminalTab.Execute(null, null);
                }
                else
                {
                    if (_configContainer.RunCommand.InNewTab & isInFlexWindow && !SmartButtons.Classes.Helper.AddNewFlexTerminalWindow())
                    {
                        if (UIHelper.Instance.ShowMessageBox("Maximum number of Windows in Smartpoint FlexWindows view has been reached." + Environment.NewLine +
                            "Click: 'Yes' if you want to proceed with the script in current window or 'No' if you want to abort the script.",
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
                        {
                            return true;
                        }
                    }
                }

                if (_configContainer.RunCommand.InNewTab)
                {
                    // The new tab is now current, so its connection replaces the stored one for
                    // this and later commands.
                    _galConnection = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
                }

                if (_configContainer.RunCommand.ResponseAll)
                {
                    // For MD the screen is not cleared before the response is gathered.
                    if (string.Equals(_configContainer.RunCommand.Command, "MD", StringComparison.OrdinalIgnoreCase))
                    {
                        _configContainer.RunCommand.ClearScreen = false;
                    }

                    // The command is echoed to the terminal, all response pages are gathered, and
                    // the command goes into history; the PNR viewer is refreshed unless
                    // WithoutRefreshPnrViewer is set.
                    new List<string> { cmdTerminal }.ShowHostResponseLinesInTEControl(UIHelper.Instance.CurrentTEControl, false, false);
                    ReadOnlyCollection<string> allLinesFromTe = SmartButtons.Classes.ResponseAllClass.ResponseAll(cmdTerminal, _galConnection, _configContainer.RunCommand.ClearScreen, true);
                    allLinesFromTeControl = new ReadOnlyCollection<string>(allLinesFromTe.ToList());
                    UIHelper.Instance.CurrentTEControl.AddToCommandHistory(cmdTerminal, true);
                    if (!_configContainer.RunCommand.WithoutRefreshPnrViewer)
                    {
                        PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
                    }
                }
                else
                {
                    allLinesFromTeControl = SmartButtons.Classes.Helper.RunCommand(cmdTerminal, _galConnection, _configContainer.RunCommand.ClearScreen, !_configContainer.RunCommand.WithoutRefreshPnrViewer);
                }
            }

            return false;
        }
    }
}
