/*
 * Builds and shows a quality-check window for an account activity. It gathers the activity's
 * actions and groups, with the parent activity's first. It then finds which form controls the
 * ALWAYS commands for the current GDS reference through bracketed variables. Each group that
 * passes its visibility rule is graded as success, fixable or unfixable, and the flags from that
 * grading decide which of the Continue, Update and Close buttons stay visible. Update closes the
 * window, opens the data-entry form and then runs the whole check again. Continue resends the
 * triggering command to the terminal when it is a finishing command, and then closes.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;

    using Fenvato.MvvmHelper;
    using Fenvato.Smartpoint.Common;
    using Fenvato.Smartpoint.Enterprise.Model;
    using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck.ViewModels;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck.Views;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views;
    using Fenvato.SmartpointPro.Business.Interfaces;
    using Fenvato.SmartpointPro.Framework.Interfaces;
    using Fenvato.TravelData;

    /// <summary>
    /// Definition of quality check manager
    /// </summary>
    internal class QualityCheckManager : IQualityCheckManager
    {
        /// <summary>
        /// Represents the traveldata service.
        /// </summary>
        private ITraveldataService traveldataService;

        /// <summary>
        /// Represents the booking file service.
        /// </summary>
        private IBookingFileService bookingFileService;

        /// <summary>
        /// Represents the validation manager service.
        /// </summary>
        private IValidationManager validationManager;

        /// <summary>
        /// Represents the smartpoint core service.
        /// </summary>
        private ISmartpointCoreService smartpointCoreService;

        /// <summary>
        /// Represents the tenant service.
        /// </summary>
        private ITenantService tenantService;

        /// <summary>
        /// Represents the flow service.
        /// </summary>
        private IFlowService flowService;

        /// <summary>
        /// Contains the unique name regex group name.
        /// </summary>
        private const string uniqueNameGroupName = "UNIQUENAME";

        /// <summary>
        /// Contains the description regex group name.
        /// </summary>
        private const string descriptionGroupName = "DESC";

        /// <summary>
        /// Contains the value regex group name.
        /// </summary>
        private const string valueGroupName = "VAL";

        /// <summary>
        /// The Regex pattern that is used to parse the commands variables.
        /// </summary>
        private const string commandFormVarPattern = @"\[(?<UNIQUENAME>{0}[^\]\[\.]*)(?:\.((?<DESC>DESCRIPTION)|(?<VAL>VALUE)))?\]";

        /// <summary>
        /// Represents the General variable resolver service.
        /// </summary>
        private IGeneralVariableResolverService generalVariableResolverService;

        /// <summary>
        /// Array of regular expressions that matches with all finishing commands.
        /// </summary>
        private readonly Regex[] finishingCommands = { new Regex("^E$"), new Regex("^ER$"), new Regex("^ET$"), new Regex("^QEB"), new Regex("^QEP") };

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QualityCheckManager" /> class.
        /// </summary>
        /// <param name="pnrValidationService">Validation of PNR service.</param>
        /// <param name="traveldataService">Represents the traveldata service.</param>
        /// <param name="bookingFileService">Represents the bookingFile service.</param>
        /// <param name="validationManager">Represents the validation manager.</param>
        /// <param name="smartpointCoreService">Represents the smartpointCore service.</param>
        /// <param name="tenantService">Represents the tenant service.</param>
        /// <param name="flowService">Represents the flow service.</param>
        /// <param name="popUpAlertService">Represents the Pop up service.</param>
        /// <param name="generalVariableResolverService">The General variable resolver service.</param>
        public QualityCheckManager(
                                IPnrValidationService pnrValidationService,
                                ITraveldataService traveldataService,
                                IBookingFileService bookingFileService,
                                IValidationManager validationManager,
                                ISmartpointCoreService smartpointCoreService,
                                ITenantService tenantService,
                                IFlowService flowService, 
                                ITerminalPopupAlertService popUpAlertService,
                                IGeneralVariableResolverService generalVariableResolverService)
        {
            // The validation and popup services are kept in private properties and the rest in
            // fields; none of them is used until a public method runs.
            this.traveldataService = traveldataService;
            this.PnrValidationService = pnrValidationService;
            this.bookingFileService = bookingFileService;
            this.validationManager = validationManager;
            this.smartpointCoreService = smartpointCoreService;
            this.tenantService = tenantService;
            this.flowService = flowService;
            this.PopupAlertService = popUpAlertService;
            this.generalVariableResolverService = generalVariableResolverService;

        }

        #endregion

        /// <summary>
        /// Gets or sets the Validation of PNR service. 
        /// </summary>
        private IPnrValidationService PnrValidationService { get; set; }

        /// <summary>
        /// Gets or sets the terminal pop up alert service.
        /// </summary>
        private ITerminalPopupAlertService PopupAlertService { get; set; }

        #region Public Methods

        /// <summary>
        /// Show the window of quality check.
        /// </summary>
        /// <param name="accountActivity">Account of activity.</param>
        /// <param name="activityManager">Manager of activity.</param>
        /// <param name="formActionManager">Manager of form actions.</param>
        /// <param name="trigger">The command that triggered the quality check.</param>
        public void ShowQualityCheckWindow(AccountActivity accountActivity, IActivityManager activityManager, IFormActionManager formActionManager, string trigger)
        {
            var viewModel = new QcViewModel();
            // These two flags collect the outcome across every graded group and later decide
            // button visibility, with unfixable taking precedence over fixable.
            bool isMandatoryControlUnfixable = false;
            bool isMandatoryControlFixable = false;
            // Commands are stored per GDS as an integer: 1 selects Worldspan commands, and any
            // other current GDS falls back to 0.
            int gds = 0;
            if (this.traveldataService.CurrentGds == Gds.Worldspan)
            {
                gds = 1;
            }

            var actions = new List<AccountActivityAction>();
            var groups = new List<AccountActivityGroup>();
            // Parent actions and groups are added first, so when a parent control and a child
            // control share a unique name, FirstOrDefault below finds the parent's control.
            if (accountActivity.ParentAccountActivity != null)
            {
                actions.AddRange(accountActivity.ParentAccountActivity.AccountActivityAction);
                groups.AddRange(accountActivity.ParentAccountActivity.AccountActivityGroup);
            }

            // Neither list is deduplicated, so a group present in both parent and child is visited
            // twice later on.
            actions.AddRange(accountActivity.AccountActivityAction);
            groups.AddRange(accountActivity.AccountActivityGroup);
            // Only actions whose Condition is exactly "ALWAYS" (case-sensitive) contribute
            // commands, and only the commands for the GDS chosen above; the query runs lazily when
            // the loop enumerates it.
            var allCommands =
                actions.Where(ac => ac.Condition.Equals("ALWAYS")).SelectMany(
                    ac => ac.AccountActivityActionCommand.Where(c => c.Gds == gds));

            var comparedControls = new List<Control>();
            var processedControl = new List<Control>();
            // processedControl records every control named by any command. comparedControls keeps
            // only those named by a command whose pattern yields at least one key-value entry from
            // the booking file, and those controls are later graded as Success.
            foreach (var command in allCommands)
            {
                // Get all key-value pairs from pattern
                Dictionary<int, string> keyValuePairsFromCommand = this.bookingFileService.GetEntriesFromPattern(command.Command);

                // Gets all variable control                
                MatchCollection matches = Regex.Matches(command.Command, string.Format(commandFormVarPattern, string.Empty));
                // With an empty prefix the pattern matches "[PAX]", "[PAX.DESCRIPTION]" or
                // "[PAX.VALUE]" and captures PAX as the unique name. "[PAX.OTHER]" does not match,
                // because the name cannot contain a dot and only those two suffixes are accepted.
                foreach (Match match in matches)
                {
                    string uniqueName = match.Groups[uniqueNameGroupName].Value;
                    // A control with a null or empty unique name is compared through a fresh GUID,
                    // so it never matches, not even the empty name that "[]" captures.
                    var control =
                        groups.SelectMany(g => g.Controls).FirstOrDefault(
                            c =>
                                (string.IsNullOrEmpty(c.UniqueName) ? Guid.NewGuid().ToString() : c.UniqueName).Equals(
                                    uniqueName));

                    if (control != null)
                    {
                        // Each control enters each list at most once; a control named by several
                        // commands counts as compared if any one of those commands produced
                        // entries.
                        if (!comparedControls.Contains(control) && keyValuePairsFromCommand.Any())
                        {
                            comparedControls.Add(control);
                        }

                        if (!processedControl.Contains(control))
                        {
                            processedControl.Add(control);
                        }
                    }
                }
            }

            // Groups hidden by their visibility rule are never graded, so they cannot affect the
            // button flags.
            foreach (var group in this.GetVisibleGroups(groups))
            {
                QualityCheckGroupViewModel groupViewModel = null;
                bool isGroupMandatory = this.validationManager.IsMandatory(group.MandatoryWhen);
                // A watermark-only group is graded from the watermark of its single control;
                // Single throws unless the group holds exactly one control.
                if (group.Type == eGroupType.WatermarkOnly)
                {
                    groupViewModel = new QualityCheckGroupViewModel();
                    bool isValidWatermark = this.PnrValidationService.ValidateQualityChecks(group.Controls.Single().Watermark);

                    // The watermark is mandatory if either the group or its control is mandatory,
                    // and a failed mandatory watermark makes the whole check unfixable.
                    bool isMandatory = isGroupMandatory || this.validationManager.IsMandatory(group.Controls.First().MandatoryWhen);
                    if (!isValidWatermark && isMandatory)
                    {
                        groupViewModel.State = QualityCheckState.MandatoryUnfixable;
                        isMandatoryControlUnfixable = true;
                    }
                    else if (!isValidWatermark)
                    {
                        groupViewModel.State = QualityCheckState.OptionalUnfixable;
                    }
                    else
                    {
                        groupViewModel.State = QualityCheckState.Success;
                    }
                }
                else if (group.Type == eGroupType.CodeSnippet)
                {
                    // The snippet runs with a null argument. A null result adds an error message
                    // and is also graded as a failure.
                    object result = CodeExecutionHelper.Execute(group.CodeSnippet.Snippet, null);
                    if (result == null)
                    {
                        viewModel.AdditionalMessages.Add(Properties.Resources.QC_ErrorExecutingCodeSnippet);
                    }

                    groupViewModel = new QualityCheckGroupViewModel();
                    // Api.AdditionalInformation is read after every snippet run and, when it is
                    // non-empty, is shown as an extra message.
                    if (!string.IsNullOrEmpty(Api.AdditionalInformation))
                    {
                        viewModel.AdditionalMessages.Add(Api.AdditionalInformation);
                    }

                    // Only a boxed true passes, so null, false or any non-bool result grades the
                    // group as unfixable, mandatory or optional according to the group alone.
                    var valid = result is bool && (bool)result;

                    if (!valid && isGroupMandatory)
                    {
                        groupViewModel.State = QualityCheckState.MandatoryUnfixable;
                        isMandatoryControlUnfixable = true;
                    }
                    else if (!valid)
                    {
                        groupViewModel.State = QualityCheckState.OptionalUnfixable;
                    }
                    else
                    {
                        groupViewModel.State = QualityCheckState.Success;
                    }
                }
                else if (group.Controls.Any(processedControl.Contains))
                {
                    QualityCheckState state = QualityCheckState.Success;
                    // Static text controls are skipped. Every other control gets Success when it
                    // was compared, and otherwise MandatoryFixable or OptionalFixable.
                    foreach (var control in group.Controls.Where(d => d.Type != eControlType.Staticontext))
                    {
                        var complemented = comparedControls.Contains(control);
                        var isMandatory = isGroupMandatory || this.validationManager.IsMandatory(control.MandatoryWhen);
                        QualityCheckState innerState;
                        if (!complemented && isMandatory)
                        {
                            innerState = QualityCheckState.MandatoryFixable;
                            isMandatoryControlFixable = true;
                        }
                        else if (!complemented)
                        {
                            innerState = QualityCheckState.OptionalFixable;
                        }
                        else
                        {
                            innerState = QualityCheckState.Success;
                        }

                        // The group keeps the highest state value among its controls, so the
                        // declaration order of QualityCheckState decides which grade dominates; a
                        // group with only static text stays Success.
                        if (innerState > state)
                        {
                            state = innerState;
                        }
                    }

                    groupViewModel = new QualityCheckGroupViewModel();
                    groupViewModel.State = state;
                }

                if (groupViewModel != null)
                {
                    groupViewModel.Label = group.Label;

                    // The tooltip comes from the group's first control only; groups without
                    // controls keep the view model's default.
                    if (group.Controls.Any())
                    {
                        groupViewModel.ToolTip = group.Controls.First().Tooltip;
                    }

                    // ColumnOrder 0 places the group in the left column; any other value places it
                    // in the right.
                    if (group.ColumnOrder == 0)
                    {
                        viewModel.LeftColumn.Add(groupViewModel);
                    }
                    else
                    {
                        viewModel.RightColumn.Add(groupViewModel);
                    }
                }
            }

            // The formatted title is upper-cased after formatting, so the resource text is
            // upper-cased along with the activity name.
            string activityName = string.Format(Properties.Resources.QC_TitleForFlow, accountActivity.Activity.ActivityName).ToUpper();

            var qualityCheckView = new PnrQualityCheckView { DataContext = viewModel };
            viewModel.ImageSource = this.tenantService.GetCurrentTenantImage();
            viewModel.ActivityName = activityName;

            // An unfixable mandatory result leaves only Close. A fixable one leaves only Update.
            // With neither, only Continue remains.
            if (isMandatoryControlUnfixable)
            {
                viewModel.ContinueVisibility = Visibility.Collapsed;
                viewModel.UpdateVisibility = Visibility.Collapsed;
            }
            else if (isMandatoryControlFixable)
            {
                viewModel.ContinueVisibility = Visibility.Collapsed;
                viewModel.CloseVisibility = Visibility.Collapsed;
            }
            else
            {
                viewModel.UpdateVisibility = Visibility.Collapsed;
                viewModel.CloseVisibility = Visibility.Collapsed;
            }

            // The window is closed before the form opens. After UpdateForm returns, a recursive
            // call rebuilds the grades and a fresh view model, so the new check reflects whatever
            // the form changed.
            viewModel.UpdateCommand = new RelayCommand(
                o =>
                    {
                        SmartpointCommands.CloseWindow.Execute(null, null);
                        UpdateForm(activityManager, accountActivity, formActionManager);
                        this.ShowQualityCheckWindow(accountActivity, activityManager, formActionManager, trigger);
                    });

            viewModel.ContinueCommand = new RelayCommand(o =>
            {
                // Only a finishing trigger is resent. Its first response line, if any, is shown in
                // a popup and the booking file is refreshed. Any other trigger just closes the
                // window.
                if (this.IsFinishingCommand(trigger))
                {
                    ReadOnlyCollection<string> response = this.traveldataService.SendTerminalCommand(trigger);
                    if (response.Any())
                    {
                        PopupAlertService.ShowPopup(trigger, response.First(), 5);
                    }

                    this.bookingFileService.RefreshCurrentBookingFile();
                }

                SmartpointCommands.CloseWindow.Execute(null, null);
            });

            // The window is shown only when at least one group was graded; otherwise a
            // not-configured popup is shown instead.
            if (viewModel.LeftColumn.Any() || viewModel.RightColumn.Any())
            {
                this.smartpointCoreService.CreateAndShowWindow(
                                                                qualityCheckView, 
                                                                activityName, 
                                                                this.flowService.CurrentFlow.AccountName,
                                                                true, 
                                                                this.smartpointCoreService.CurrentSmartpointWindow, 
                                                                ResizeMode.NoResize, 
                                                                true,
                                                                false);
            }
            else
            {
                PopupAlertService.ShowPopup(activityName, Properties.Resources.QC_IsNotConfigured, 5);
            }
        }

        /// <summary>
        /// Gets a list of groups that are currently visible
        /// </summary>
        /// <param name="groups">The groups to filter.</param>
        /// <returns>Returns the list of groups that are visible</returns>
        private List<AccountActivityGroup> GetVisibleGroups(List<AccountActivityGroup> groups)
        {
            // Visibility rules compare against auto-populated values, so each control with an
            // auto-populate source is first mapped to its resolved text.
            var visibleGroups = new List<AccountActivityGroup>();
            var autoPopulateSources = new Dictionary<Control, string>();
            var allcontrols = groups.SelectMany(g => g.Controls).ToList();
            foreach (var control in allcontrols)
            {
                if (control.AutoPopulateSource != null)
                {
                    var autoPopulateSource = control.AutoPopulateSource;
                    // When a session variable is set, only its first detail's Description is
                    // resolved against the current booking file; a session variable with no
                    // details adds no entry.
                    if (autoPopulateSource.CorporateAccountSessionVariable != null && autoPopulateSource.CorporateAccountSessionVariable.SessionVariableDetail != null)
                    {
                        // Only one sessionVariableDetail is taken.
                        var selectedSessionVariable = autoPopulateSource.CorporateAccountSessionVariable.SessionVariableDetail.FirstOrDefault();
                        if (selectedSessionVariable != null)
                        {
                            var selectedVariableResolved = bookingFileService.GetTextFromCompositeMarking(selectedSessionVariable.Description, bookingFileService.CurrentBookingFile);
                            autoPopulateSources.Add(control, selectedVariableResolved);
                        }
                    }
                    else if (autoPopulateSource.Control != null && autoPopulateSource.Field != null && autoPopulateSource.Field.Equals("%", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // When Field is "%", the control takes the global value of the referenced
                        // control; for a referenced control named PAX the text resolved is
                        // "%GLOBAL.PAX%".
                        var globalValue = generalVariableResolverService.ResolveText("%GLOBAL." + autoPopulateSource.Control.UniqueName + "%", null);
                        autoPopulateSources.Add(control, globalValue);
                    }
                }
            }

            foreach (var group in groups)
            {
                // A group without a visibility rule is always visible.
                if (group.GroupVisibility == null)
                {
                    visibleGroups.Add(group);
                }
                else
                {
                    var groupVisibility = group.GroupVisibility;
                    var operatorType = (eOperatorType)groupVisibility.OperatorType;
                    // Negative operators start true and are ANDed over the alternatives, while
                    // positive ones start false and are ORed. With "AB|CD" and EqualTo, the group
                    // shows for "ab" or "cd"; with NotEqualTo, it shows only when the value is
                    // neither.
                    bool evaluationResult = operatorType == eOperatorType.NotEqualTo || operatorType == eOperatorType.DoesNotContains;
                    // The rule's control must be one that received an auto-populate entry above;
                    // if it has none, the group is hidden. SingleOrDefault throws if two entries
                    // share the Id.
                    var sourceControl =
                        autoPopulateSources.Keys.SingleOrDefault(
                            c => c.Id == groupVisibility.ControlIdFky);
                    if (sourceControl != null)
                    {
                        var sourceControlValue = autoPopulateSources[sourceControl];
                        sourceControlValue = sourceControlValue.EmptyIfNull();
                        // The split keeps empty alternatives, so a trailing "|" adds "". That
                        // makes Contains, StartWith and EndWith always true and DoesNotContains
                        // always false.
                        var matches = groupVisibility.Value.Split(new[] { "|" }, StringSplitOptions.None);
                        foreach (var match in matches)
                        {
                            // An operator outside these six leaves the result at its starting
                            // false, which hides the group.
                            switch ((eOperatorType)groupVisibility.OperatorType)
                            {
                                case eOperatorType.Contains:
                                    evaluationResult |= sourceControlValue.IndexOf(match, StringComparison.InvariantCultureIgnoreCase) >= 0;
                                    break;

                                case eOperatorType.StartWith:
                                    evaluationResult |= sourceControlValue.StartsWith(match, StringComparison.InvariantCultureIgnoreCase);
                                    break;

                                case eOperatorType.EndWith:
                                    evaluationResult |= sourceControlValue.EndsWith(match, StringComparison.InvariantCultureIgnoreCase);
                                    break;

                                case eOperatorType.EqualTo:
                                    evaluationResult |= sourceControlValue.Equals(match, StringComparison.InvariantCultureIgnoreCase);
                                    break;

                                case eOperatorType.NotEqualTo:
                                    evaluationResult &= !sourceControlValue.Equals(match, StringComparison.InvariantCultureIgnoreCase);
                                    break;

                                case eOperatorType.DoesNotContains:
                                    evaluationResult &= sourceControlValue.IndexOf(match, StringComparison.InvariantCultureIgnoreCase) == -1;
                                    break;
                            }
                        }

                        if (evaluationResult)
                        {
                            visibleGroups.Add(group);
                        }
                    }
                }
            }

            return visibleGroups;
        }

        #endregion

        /// <summary>
        /// Updates the controls form.
        /// </summary>
        /// <param name="activityManager">The activity manager.</param>
        /// <param name="accountActivity">The current account activity.</param>
        /// <param name="formActionManager">The form action manager.</param>
        private void UpdateForm(
            IActivityManager activityManager, AccountActivity accountActivity, IFormActionManager formActionManager)
        {
            // The view model built by the activity manager must be a DynamicFormViewModel, since
            // the cast below throws otherwise; the true argument is passed to the view as it
            // stands.
            var dataEntryView = new GlobalValuesView(true)
                                    {
                                        DataContext =
                                            activityManager.CreateAddTobookingViewModel(
                                                accountActivity, formActionManager)
                                    };

            // OnViewLoaded is hooked before the window is created, so it runs when the form loads.
            dataEntryView.Loaded += ((DynamicFormViewModel)dataEntryView.DataContext).OnViewLoaded;
            string activityName = accountActivity.Activity.ActivityName.ToUpper();
            // Unlike the quality-check title, the form's title is only the upper-cased activity
            // name.
            this.smartpointCoreService.CreateAndShowWindow(dataEntryView, activityName, this.flowService.CurrentFlow.AccountName, true, this.smartpointCoreService.CurrentSmartpointWindow, ResizeMode.NoResize, true, false);
        }

        /// <summary>
        /// Determines if the given command is a finishing command.
        /// E|ER|ET|QEB###|QEP###
        /// </summary>
        /// <param name="command">The command to test if is a finishing command.</param>
        /// <returns>True if is a finishing command, false otherwise.</returns>
        private bool IsFinishingCommand(string command)
        {
            // E, ER and ET must match the whole command, while QEB and QEP only need to start it,
            // so "QEB123" is finishing but "ETX" and "e" are not. The match is case-sensitive, and
            // a null command throws.
            return finishingCommands.Any(c => c.IsMatch(command));
        }
    }
}
