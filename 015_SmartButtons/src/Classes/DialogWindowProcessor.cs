/*
 * Builds and shows a dialog that collects answers from configured controls, validates them, and
 * copies the submitted values into the button configuration's variable dictionary.
 * ShowWinWithQuestions creates the window, reads the optional attributes, and wires validation,
 * submit, cancel, key and closing handlers before blocking until the window closes. On submit,
 * PopulateVariables copies the control values, the window closes, and CancelProcesing is set to
 * false afterwards. Cancel, Escape and the Closed handler set it to true instead. Size-change and
 * display-change handlers keep the window inside one monitor's working area, converting pixels by
 * the terminal control's DPI scale. The submit flag, cancel rules, validator and submitData are
 * reset on each show and read by these handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using SmartButtons.Controls;
using SmartButtons.Interfaces;
using SmartButtons.Models;
using SmartButtons.Models.Rules;
using SmartButtons.View;
using SmartButtons.ViewModels;
using Telerik.Windows.Controls;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Screen = System.Windows.Forms.Screen;
using UserControl = System.Windows.Controls.UserControl;

namespace SmartButtons.Classes
{
    /// <summary>
    /// The processor is the DialogView's DataContext, so ValidationErrors raises a property-change
    /// notification whenever the validator reports a new error set.
    /// </summary>
    public class DialogWindowProcessor : SimpleViewModelBase
    {
        /// <summary>
        /// When true, the cancel button is hidden, Escape is ignored, and the Closing handler
        /// refuses every close until a submit has set _submitButtonPressed.
        /// </summary>
        private bool _doNotAllowCancel;
        private bool _hideSubmitButton;
        /// <summary>
        /// Set just before a submit-driven Close so the Closing handler neither blocks nor prompts.
        /// </summary>
        private bool _submitButtonPressed;
        private string[] _validationErrors;
        /// <summary>
        /// Built on each show over the controls that implement INotifyValidationChanged; it stays
        /// null before the first show, which ValidateControls reports as invalid.
        /// </summary>
        private RuleValidator validator;
        /// <summary>
        /// Holds the window, config items and ButtonConfig of the current show; CloseWindow and
        /// PopulateVariables dereference it, so they need ShowWinWithQuestions to have run first.
        /// </summary>
        private SubmitClickModel submitData;

        public string[] ValidationErrors
        {
            get => _validationErrors;
            set
            {
                _validationErrors = value;
                OnPropertyChanged(nameof(ValidationErrors));
            }
        }

        public ButtonConfig Config { get; set; }
        /// <summary>
        /// Each reported error takes this height plus 1, so every error line shrinks the
        /// custom-content scroll viewer by 17 units.
        /// </summary>
        public int ValidationLineHeight => 16;
        /// <summary>
        /// Empty, or "false" in any letter case, lets the window close without asking; any other
        /// value makes a user-initiated close ask for confirmation.
        /// </summary>
        private string _showWarningWhenCancel = string.Empty;
        /// <summary>
        /// Set on each show from Config.GetWindowId; DisplaySettingsChangedHandler uses it to find
        /// the open window again.
        /// </summary>
        private string _windowId = string.Empty;

        /// <summary>
        /// When true, WinOnSizeChanged unsubscribes itself on its first run, so placement is
        /// corrected only once.
        /// </summary>
        public bool CanDetachOnSizeChangedEvent { get; set; }

        public DialogWindowProcessor(ButtonConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// Attribute keys are matched exactly as lowercase strings. The call returns only after the
        /// window has closed, either through ShowDialog or through the terminal-interaction wait at
        /// the end.
        /// </summary>
        public void ShowWinWithQuestions(List<ConfigContainer> configCollection
            , Dictionary<string, string> windowAttributes = null
            , Canvas customGuiContent = null)
        {
            // An explicit "windowid" wins. Otherwise up to five named items are joined as
            // Type_Name, e.g. TextBox "Nr" and ComboBox "Kind" give "TextBox_Nr_ComboBox_Kind".
            // With no named items the id source stays empty.
            var configName = string.Empty;
            if (windowAttributes != null
                && windowAttributes.Count > 0
                && windowAttributes.ContainsKey("windowid"))
            {
                configName = windowAttributes["windowid"];
            }

            if (string.IsNullOrEmpty(configName))
            {
                //auto generate windowId from config names
                configName = string.Join("_",
                    configCollection.Where(c => !string.IsNullOrEmpty(c.Name))
                    .Select(s => s.Type + "_" + s.Name).Take(5));
            }

            _windowId = Config.GetWindowId(configName);
            var win = UIHelper.Instance.CreateNewSmartDialogWindow(_windowId);

            //Workaround for resolution change screen event
            SystemEvents.DisplaySettingsChanged += DisplaySettingsChangedHandler;

            // Every size change re-runs the placement check so the content-sized window is pushed
            // back onto the screen as it grows.
            win.SizeChanged += WinOnSizeChanged;
            win.Owner = UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
            win.ResizeMode = ResizeMode.NoResize;
            win.SizeToContent = SizeToContent.WidthAndHeight;

            // The same processor can be shown again, so flags from a previous window are cleared
            // here; otherwise an earlier submit or cancel rule would affect the new window.
            Config.CancelProcesing = false;
            _doNotAllowCancel = false;
            _hideSubmitButton = false;
            _submitButtonPressed = false;
            _showWarningWhenCancel = string.Empty;

            // A non-blank submitbuttonname is passed through InsertVariableFunct, and the result
            // replaces "SUBMIT" only when it comes back non-empty.
            var submitButtonText = "SUBMIT";
            var windowTitle = string.Empty;
            if (windowAttributes != null && windowAttributes.Count > 0)
            {
                if (windowAttributes.ContainsKey("submitbuttonname"))
                {
                    var tempSbName = windowAttributes["submitbuttonname"];
                    if (!string.IsNullOrWhiteSpace(tempSbName))
                    {
                        var inVarVal = Config.InsertVariableFunct(tempSbName, false);
                        if (!string.IsNullOrEmpty(inVarVal))
                        {
                            submitButtonText = inVarVal;
                        }
                    }
                }

                if (windowAttributes.ContainsKey("windowformtitle"))
                {
                    // The title may resolve to blank; the fallback title is applied further down.
                    windowTitle = Config.InsertVariableFunct(windowAttributes["windowformtitle"], false);
                }

                if (windowAttributes.ContainsKey("donotallowcancel")
                    && !string.IsNullOrEmpty(windowAttributes["donotallowcancel"]))
                {
                    // Parsing uses the lowercased text; a value that is not true/false makes
                    // TryParse leave the flag false.
                    bool.TryParse(windowAttributes["donotallowcancel"].ToLower(), out _doNotAllowCancel);
                }

                if (windowAttributes.ContainsKey("hidesubmitbutton")
                    && !string.IsNullOrEmpty(windowAttributes["hidesubmitbutton"]))
                {
                    bool.TryParse(windowAttributes["hidesubmitbutton"].ToLower(), out _hideSubmitButton);
                }

                if (windowAttributes.ContainsKey("showwarningwhencancel"))
                {
                    _showWarningWhenCancel = windowAttributes["showwarningwhencancel"];
                }
            }

            // With donotallowcancel, any close before submit is refused. Otherwise
            // ShowCancelMessageIfRequires decides. A refusal keeps the window open and resets
            // CancelProcesing, because Cancel and Escape set it to true before calling Close.
            win.Closing += (sender, e) =>
            {
                //Workaround for resolution change screen event
                SystemEvents.DisplaySettingsChanged -= DisplaySettingsChangedHandler;

                if (_doNotAllowCancel)
                {
                    if (!_submitButtonPressed)
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    if (!ShowCancelMessageIfRequires())
                    {
                        Config.CancelProcesing = false;
                        e.Cancel = true;
                    }
                }
            };
            win.Title = string.IsNullOrWhiteSpace(windowTitle) ? "Get data window" : windowTitle;

            // The raw working-area height is captured once and reused by the validation handler to
            // recompute the scroll limit.
            var h = UIHelper.CurrentScreen.WorkingArea.Height;
            var view = new DialogView
            {
                DataContext = this,
                Margin = new Thickness(0, -2, 0, 0)
            };

            // The scroll viewer is capped at 85% of the current screen in DPI-scaled units, so
            // large forms scroll instead of outgrowing the screen.
            var resolutionRatio = 0.85;
            var scaledScreenSize = Helper.GetCurrentScreenSizeWithCurrentDpiScale(resolutionRatio);
            view.MainSv.MaxHeight = scaledScreenSize.Height;
            view.MainSv.MaxWidth = scaledScreenSize.Width;

            // Without a custom canvas, the configuration's own DialogGrid is shown with 10 units
            // of padding.
            if (customGuiContent == null)
            {
                view.MainSv.Padding = new Thickness(10);
                view.MainSv.Content = Config.DialogGrid;
            }
            else
            {
                view.MainSv.Content = customGuiContent;
            }

            win.Content = view;

            // The primary style is applied only when the window can resolve it; otherwise the
            // button keeps its default look.
            var resource = win.TryFindResource("PrimaryButtonStyle");
            if (resource != null)
            {
                view.SubmitButton.Style = (Style)resource;
            }

            view.SubmitButton.Content = submitButtonText;
            // Hidden, not Collapsed, so the buttons keep their layout space.
            if (_doNotAllowCancel)
            {
                view.CancelButton.Visibility = Visibility.Hidden;
            }

            if (_hideSubmitButton)
            {
                view.SubmitButton.Visibility = Visibility.Hidden;
            }


            submitData = new SubmitClickModel
            {
                CurrentWindow = win,
                ConfigItems = configCollection,
                ButtonConfig = Config
            };

            // Only controls implementing INotifyValidationChanged take part in validation; all
            // others are never checked.
            var controlCol = configCollection
                .Where(a => a.UIControl is INotifyValidationChanged)
                .Select(a => a.UIControl as INotifyValidationChanged)
                .ToList();
            validator = new RuleValidator(controlCol);
            // For custom content the limit is the working height in device-independent units times
            // 0.85, minus 17 per error. Example: h=1080 at scale 1.5 with 3 errors gives
            // 1080/1.5*0.85=612, then 612-51=561. Without a presentation source the base falls
            // back to h*0.6. The submit button follows validity only while it is visible.
            validator.ValidationChanged += (s, args) =>
            {
                if (customGuiContent != null)
                {
                    ValidationErrors = args.Errors;

                    var scrSizeInPixels = h / PresentationSource.FromVisual(UIHelper.Instance.CurrentTEControl.TerminalRTB)
                        ?.CompositionTarget?.TransformToDevice.M11 * resolutionRatio;
                    var scrAfterRemovingErrorsMaxValue = scrSizeInPixels ?? h * 0.6;
                    view.MainSv.MaxHeight = scrAfterRemovingErrorsMaxValue - args.Errors.Length * (ValidationLineHeight + 1);
                }

                if (view.SubmitButton.Visibility == Visibility.Visible)
                {
                    view.SubmitButton.IsEnabled = args.IsValid;
                }
            };
            // Every control is validated again on click, so untouched fields are checked too
            // before anything is copied.
            view.SubmitButton.Click += (sender, args) =>
            {
                validator.ValidateAllControls();
                if (validator.IsValid)
                {
                    ZatwierdzButton(submitData);
                }
            };

            view.CancelButton.Click += (r, t) =>
            {
                Config.CancelProcesing = true;
                win.Close();
            };

            //Escape key handle
            win.KeyDown += (o, arg) =>
            {
                // Escape acts like Cancel unless cancel is disallowed. Return is marked handled so
                // no focused control consumes it, and then it runs the same validate-and-submit
                // path as the button.
                if (arg.Key == Key.Escape && !_doNotAllowCancel)
                {
                    Config.CancelProcesing = true;
                    win.Close();
                }

                if (arg.Key == Key.Return)
                {
                    arg.Handled = true;
                    validator.ValidateAllControls();
                    if (validator.IsValid)
                    {
                        ZatwierdzButton(submitData);
                    }
                }
            };

            // The token is cancelled only by the Closed handler, which ends the polling task used
            // by the terminal-interaction wait.
            var tokenSource = new CancellationTokenSource();
            var ct = tokenSource.Token;
            // Closed always sets CancelProcesing to true; the submit paths set it back to false
            // after Close returns, so the final value shows whether a submit happened.
            win.Closed += (sender, args) =>
            {
                Config.CancelProcesing = true;
                tokenSource.Cancel();
            };

            // In terminal-interaction mode the window gets a minimize toggle, a taskbar entry and
            // CanMinimize. Every TextBox in the owner window is forced to uppercase input.
            win.Loaded += (s, a) =>
            {
                if (Config.TerminalInteraction)
                {
                    AppendMinimizeButton(win);
                    win.ShowInTaskbar = true;
                    win.ResizeMode = ResizeMode.CanMinimize;
                }

                var dialog = UIHelper.Instance.GetOwnerWindow(win);
                if (customGuiContent == null)
                {
                    // The first ValidatedTextBox found has its text selected, so typing replaces
                    // the prefilled value.
                    var firstWithData = dialog.FindChildByType<ValidatedTextBox>();
                    firstWithData?.SelectAll();
                }
                else
                {
                    // Focus moves to the first element, and then the control with the lowest
                    // TabIndex has its text selected only if it is a ValidatedTextBox.
                    win.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

                    var firstCustomGuiContentControl = customGuiContent.Children
                        .Cast<FrameworkElement>()
                        .ToArray()
                        .Where(c => c is Control)
                        .OrderBy(c => ((Control) c).TabIndex)
                        .FirstOrDefault();
                    if (firstCustomGuiContentControl != null)
                    {
                        if (firstCustomGuiContentControl is ValidatedTextBox firstFocusable)
                        {
                            firstFocusable.SelectAll();
                        }
                    }
                }

                foreach (var textBox in dialog.ChildrenOfType<TextBox>())
                {
                    textBox.CharacterCasing = CharacterCasing.Upper;
                }
            };

            try
            {
                // In terminal-interaction mode the window is modeless so the terminal stays
                // usable. The call still blocks on a task that checks the token every 200 ms and
                // ends only when Closed cancels it. Otherwise ShowDialog blocks.
                if (Config.TerminalInteraction)
                {
                    win.Show();
                    Task.Factory.StartNew(() =>
                    {
                        while (!ct.IsCancellationRequested)
                        {
                            Thread.Sleep(200);
                        }
                    }, ct).WaitWithPumping();
                }
                else
                {
                    win.ShowDialog();
                }
            }
            catch (Exception e)
            {
                // Any exception while showing is displayed to the user in full instead of being
                // rethrown.
                UIHelper.Instance.ShowMessageBox(e.ToString());
            }
        }

        #region validation

        /// <summary>
        /// Returns false when no window has been shown yet, because the validator is still null.
        /// </summary>
        internal bool ValidateControls()
        {
            validator?.ValidateAllControls();

            return validator != null && validator.IsValid;
        }

        #endregion
        //Workaround for resolution change screen event
        private void DisplaySettingsChangedHandler(object sender, EventArgs e)
        {
            // The window is looked up by the stored id, and placement runs with null event args,
            // which WinOnSizeChanged never reads.
            var win = UIHelper.Instance.GetSmartDialogWindow(_windowId);
            WinOnSizeChanged(win, null);
        }

        /// <summary>
        /// The sender must be a Window. The method measures the window, finds which corners lie
        /// outside the working area of its current monitor, then shifts the window or centers it.
        /// </summary>
        internal void WinOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var win = (Window)sender;
            if (CanDetachOnSizeChangedEvent)
            {
                win.SizeChanged -= WinOnSizeChanged;
            }

            //Get monitors where is window:
            //Get all screens and then map rect of window:
            var currentMonitorRect = GetWindowSizeWithDpiScale(win);
            // Coordinates are floored, and the larger of Width and ActualWidth is used. When that
            // larger width is exactly 380, the smaller of the two is used instead.
            var pointPositin = new Point(Math.Floor(win.Left), Math.Floor(win.Top));
            var winWidth = Math.Max(Math.Floor(win.Width), Math.Floor(win.ActualWidth));
            if (winWidth.Equals(380))
            {
                winWidth = Math.Min(Math.Floor(win.Width), Math.Floor(win.ActualWidth));
            }
            var winHeight = Math.Max(Math.Floor(win.Height), Math.Floor(win.ActualHeight));
            var size = new Size(winWidth, winHeight);

            var sbWinRect = new Rect(pointPositin, size);
            // Counts the monitors whose working area holds at least one corner. A window fully
            // inside its monitor and touching no other needs no change.
            var noOfMonitors = Screen.AllScreens.Count(a =>
                CheckIfScreenContainsWindow(a, sbWinRect));
            if (currentMonitorRect.Contains(sbWinRect) && noOfMonitors == 1)
            {
                return;
            }

            var pointsToCheck = new List<Point>
                { sbWinRect.TopLeft, sbWinRect.TopRight, sbWinRect.BottomRight, sbWinRect.BottomLeft };
            var newLeft = double.NaN;
            var newTop = double.NaN;
            var pointsOutsideSelectedScreen = pointsToCheck
                .Where(a => !currentMonitorRect.Contains(a))
                .ToArray();

            // Three corners out means only one is inside; the diagonally opposite corner is moved
            // onto the nearest monitor corner, shifting both axes. Two out means one edge sticks
            // out and only one axis moves. Any other count centers the window.
            switch (pointsOutsideSelectedScreen.Length)
            {
                case 0: //all is in working area
                    return;
                case 3:
                    {
                        var pointIn = pointsToCheck
                            .FirstOrDefault(a => currentMonitorRect.Contains(a));
                        // The diagonal corner is the first one differing from the inside corner on
                        // both X and Y.
                        var pointFarOut = pointsToCheck.FirstOrDefault(p =>
                            Math.Abs(p.X - pointIn.X) > 0 && Math.Abs(p.Y - pointIn.Y) > 0);

                        var pointProjection = ClosestPointToRect(pointFarOut, currentMonitorRect);
                        newLeft = pointProjection.X - pointFarOut.X;
                        newTop = pointProjection.Y - pointFarOut.Y;
                        break;
                    }
                case 2:
                    {
                        // Example: monitor 0..1920 wide, window Left 1700 and width 400. The right
                        // corners at X=2100 are out and share X, so the nearest monitor corner
                        // (1920,0) gives newLeft=-180 and Left becomes 1520.
                        var pointProjection = ClosestPointToRect(pointsOutsideSelectedScreen[0], currentMonitorRect);
                        if (pointsOutsideSelectedScreen[0].X.Equals(pointsOutsideSelectedScreen[1].X))
                        {
                            newLeft = pointProjection.X - pointsOutsideSelectedScreen[0].X;
                        }
                        else
                        {
                            newTop = pointProjection.Y - pointsOutsideSelectedScreen[0].Y;
                        }
                        break;
                    }
                default:
                    CenterOnScreen(win, size);
                    return;
            }

            // Offsets left as NaN mean no shift on that axis; if neither axis was set, the window
            // is centered instead.
            if (!double.IsNaN(newLeft) || !double.IsNaN(newTop))
            {
                win.WindowStartupLocation = WindowStartupLocation.Manual;
                win.Left += double.IsNaN(newLeft) ? 0 : newLeft;
                win.Top += double.IsNaN(newTop) ? 0 : newTop;
            }
            else
            {
                CenterOnScreen(win, size);
            }
        }

        /// <summary>
        /// The submit flag is set before Close so the Closing handler allows the close without
        /// prompting. CancelProcesing is cleared afterwards, overriding the true set by Closed.
        /// </summary>
        internal void CloseWindow()
        {
            var dialog = submitData.CurrentWindow;
            _submitButtonPressed = true;
            dialog.Close();
            Config.CancelProcesing = false;
        }

        /// <summary>
        /// Centers on the working area of the owner's monitor. Example: working area Left 0 and
        /// width 1920 with a window 400 wide gives Left (1920-400)/2 = 760.
        /// </summary>
        internal static void CenterOnScreen(Window window, Size winSize)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            var rect = GetWindowSizeWithDpiScale(window.Owner);
            window.Left = (rect.Width - winSize.Width) / 2.0 + rect.Left;
            window.Top = (rect.Height - winSize.Height) / 2.0 + rect.Top;
        }

        /// <summary>
        /// Only the rectangle's four corners are candidates, so the result is the nearest corner,
        /// not the nearest point on an edge.
        /// </summary>
        private Point ClosestPointToRect(Point p, Rect r)
        {
            return new[] { r.TopLeft, r.TopRight, r.BottomLeft, r.BottomRight }
                .OrderBy(a => Point.Subtract(p, a).Length)
                .FirstOrDefault();
        }

        /// <summary>
        /// A single corner inside the working area is enough for a screen to count.
        /// </summary>
        private bool CheckIfScreenContainsWindow(Screen a, Rect winRect)
        {
            var workingArea = GetWindowSizeWithDpiScale(a.WorkingArea);
            return workingArea.Contains(winRect.TopLeft)
                   || workingArea.Contains(winRect.TopRight)
                   || workingArea.Contains(winRect.BottomLeft)
                   || workingArea.Contains(winRect.BottomRight);
        }

        #region fix window size depending on Dpi (150%)

        /// <summary>
        /// Pixel values are divided by the terminal control's horizontal device scale and rounded
        /// up. Example: 2880 pixels wide at scale 1.5 becomes 1920. Without a presentation source
        /// the raw pixel rectangle is returned.
        /// </summary>
        private static Rect GetWindowSizeWithDpiScale(Rectangle currentScreen)
        {
            var dpi = PresentationSource.FromVisual(UIHelper.Instance.CurrentTEControl.TerminalRTB)?.CompositionTarget
                ?.TransformToDevice.M11;
            double h = currentScreen.Height;
            double w = currentScreen.Width;
            double l = currentScreen.Left;
            double t = currentScreen.Top;

            if (!dpi.HasValue)
            {
                return new Rect(l, t, w, h);
            }

            h = Math.Ceiling(currentScreen.Height / dpi.Value);
            w = Math.Ceiling(currentScreen.Width / dpi.Value);
            l = Math.Ceiling(currentScreen.Left / dpi.Value);
            t = Math.Ceiling(currentScreen.Top / dpi.Value);
            return new Rect(l, t, w, h);
        }

        internal static Rect GetWindowSizeWithDpiScale(Window win)
        {
            // The monitor is chosen from the window's native handle.
            return GetWindowSizeWithDpiScale(Screen.FromHandle(new WindowInteropHelper(win).Handle).WorkingArea);
        }

        #endregion

        /// <summary>
        /// Returns true when the window may close. It also returns true without prompting when
        /// cancel is disallowed or a submit is in progress; otherwise only a Yes answer allows the
        /// close.
        /// </summary>
        private bool ShowCancelMessageIfRequires()
        {
            //if showWarningWhenCancel property is empty or is set to false, window will be closed - without any question to user.
            if (_doNotAllowCancel
                || string.IsNullOrEmpty(_showWarningWhenCancel)
                || string.Equals(_showWarningWhenCancel, "false", StringComparison.OrdinalIgnoreCase)
                || _submitButtonPressed)
            {
                return true;
            }

            //show warning to user:
            var result = UIHelper.Instance.ShowMessageBox(
                "Are you sure you want to close this window?", MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes each named, non-hidden item's value into the ButtonConfig's VariableVsdValue
        /// dictionary under the item's name. An item whose control is not of the expected class is
        /// skipped, as are types not listed. It returns true in every case, and exceptions go to
        /// the caller.
        /// </summary>
        internal bool PopulateVariables()
        {
            var configItems = submitData.ConfigItems;
            var winConfig = submitData.ButtonConfig;
            var vsdWithVarValues = winConfig.VariableVsdValue;

            foreach (var c in configItems)
            {
                if (string.IsNullOrEmpty(c.Name) || c.UIControl is FrameworkElement { Visibility: Visibility.Hidden })
                {
                    continue;
                }

                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (c.Type)
                {
                    case "TextBox":
                        {
                            if (c.UIControl is not ValidatedTextBox txt)
                                continue;

                            var val = txt.Text;
                            // Text is passed through InsertVariableFunct before it is stored.
                            vsdWithVarValues[c.Name] = winConfig.InsertVariableFunct(val, false);
                            continue;
                        }
                    case "ComboBox":
                        {
                            if (c.UIControl is not ComboBoxWithComment cbx)
                                continue;

                            vsdWithVarValues[c.Name] = cbx.GetValue().Trim();
                            continue;
                        }
                    case "DatePicker":
                        {
                            if (c.UIControl is not DatePickerCollection dpc
                                || dpc.DatePickerControl.Visibility == Visibility.Hidden)
                            {
                                continue;
                            }

                            if (!dpc.DatePickerControl.SelectedDate.HasValue)
                                continue;

                            // The date is formatted with the control's own format string and the
                            // culture named by its Language, then uppercased.
                            vsdWithVarValues[c.Name] = dpc.DatePickerControl.SelectedDate
                                .Value.ToString(dpc.ToStringFormat, new CultureInfo(dpc.Language))
                                .ToUpper();
                            continue;
                        }
                    case "CheckListBox":
                        {
                            var checkListBox = (CheckListB)c.UIControl;
                            // When the first item is mandatory and nothing is selected, the
                            // variable is left untouched rather than set to an empty string.
                            if (checkListBox.ItemsSource.FirstOrDefault()?.IsMandatory == true)
                            {
                                if (checkListBox.GetSelectedItems()?.Any() == false)
                                    continue;
                            }

                            if (c.UIControl is not CheckListB checkListB)
                                continue;

                            // Selected items are joined with ";".
                            vsdWithVarValues[c.Name] = string.Join(";", checkListB.GetSelectedItems());
                            continue;
                        }
                    case "CheckComboBox":
                        {
                            if (c.UIControl is not CheckCB checkComboBox)
                                continue;

                            vsdWithVarValues[c.Name] = checkComboBox.GetSelectedItems();
                            continue;
                        }
                    case "CheckBox":
                        if (c.UIControl is MyCheckbox cx)
                        {
                            // IsChecked is a nullable bool, so the stored text is "True", "False",
                            // or empty when unset.
                            vsdWithVarValues[c.Name] = cx.IsChecked.ToString();
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the values, marks the submit, closes the window, and then clears CancelProcesing.
        /// Any exception is logged with a time stamp and the window stays open. Callers here pass
        /// submitData itself, so the window and the config come from the same model.
        /// </summary>
        private void ZatwierdzButton(SubmitClickModel clickSubmitModel)
        {
            try
            {
                var winConfig = submitData.ButtonConfig;
                if (!PopulateVariables())
                    return;

                var dialog = clickSubmitModel.CurrentWindow;
                _submitButtonPressed = true;
                dialog.Close();
                winConfig.CancelProcesing = false;
            }
            catch (Exception e)
            {
                CoreHelper.Log($"Cannot submit button [ZatwierdzButton]: {e.Message} --> logged at {DateTime.Now.ToString("hh:mm:ss.fff ", CultureInfo.InvariantCulture)}");
            }
        }

        /// <summary>
        /// Finds the Grid named PART_Top_Window in the owner window and adds a right-aligned toggle
        /// in its column 1. If no such grid exists nothing is added; any exception is logged and
        /// traced.
        /// </summary>
        private void AppendMinimizeButton(ISmartDialogWindow dialog)
        {
            try
            {
                var borderGrid = UIHelper.Instance.GetOwnerWindow(dialog).ChildrenOfType<Grid>()
                    .FirstOrDefault(x => x.Name.Equals("PART_Top_Window"));

                var toggle = new ToggleButtonView
                {
                    Name = "ToggleSmartButtons",
                    DataContext = new ToggleButtonViewModel
                    {
                        On = true,
                        AllowHide = true
                    },
                    Padding = new Thickness(0, 0, 8, 0),
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                Grid.SetColumn(toggle, 1);
                borderGrid?.Children.Add(toggle);
            }
            catch (Exception e)
            {
                CoreHelper.Log($"Cannot add minimize button: {e.Message} --> logged at {DateTime.Now.ToString("hh:mm:ss.fff ", CultureInfo.InvariantCulture)}");
                Trace.WriteLine(e.Message);
            }
        }
    }
}
