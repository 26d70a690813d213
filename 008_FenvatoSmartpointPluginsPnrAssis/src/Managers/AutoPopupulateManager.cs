/*
 * Fills the controls of a dynamic form from several sources: session-variable lists and strings,
 * code snippets, web-service responses, links between controls, and booking-file entries matched
 * by command patterns. Each public method walks every control of every group in the form view
 * model. It writes values, item lists, labels, visibility or validation settings straight onto the
 * control view models. Web-service work is batched: controls are merged into one call per
 * connection and unique name, the calls run in parallel, and their results are applied back on the
 * calling thread. Command prepopulation shares one list of used booking entries across its phases,
 * so an entry that already filled the form is not chosen again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Constants;
using Fenvato.SmartpointPro.Utils.Logging;
using System.Diagnostics;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    /// <summary>
    /// Keeps no state beyond the injected services, so each call works only on the view model it is
    /// given; per-call bookkeeping such as the web-service call list and the processed-command list
    /// lives in locals.
    /// </summary>
    public class AutoPopupulateManager : IAutoPopupulateManager
    {
        /// <summary>
        /// Placeholder token searched for in a connection's parameter values; when present, each
        /// control gets its own call and the token is mapped to that control's unique name in the
        /// request parameters.
        /// </summary>
        private const string Uniquename = "%UNIQUENAME%";

        /// <summary>
        /// Matches a slash or dot followed by letters and captures the letters as ChildNode; for a
        /// parameter name such as "Response/Code" the first match yields "Code", which is then used
        /// as the column name.
        /// </summary>
        private const string ChildNodeParamExp = "(\\/|\\.)(?<ChildNode>[A-Za-z]+)";

        /// <summary>
        /// Supplies booking-file entries matched by command patterns and composite-marking text;
        /// used by both the session-variable and the command paths.
        /// </summary>
        private readonly IBookingFileService bookingFileService;

        private readonly IWebServiceService webServiceService;

        private readonly IExpressionEvaluatorService expressionEvaluatorService;

        private readonly IGeneralVariableResolverService generalVariableResolverService;

        private readonly ILoggingHandler loggingHandler;

        private readonly ISmartpointCoreService smartpointCoreService;

        private readonly IEntityVariablesResolver entityVariablesResolver;

        /// <summary>
        /// Used by nearly every path here: finding controls by unique name, resolving form and
        /// context variables, matching text contexts and filling the form from a booking entry.
        /// </summary>
        private readonly IFormVariablesManager formVariablesManager;

        private readonly ICodeSnippetService codeSnippetService;

        #region Constructors

        public AutoPopupulateManager(
            IBookingFileService bookingFileService,
            IExpressionEvaluatorService expressionEvaluatorService,
            IWebServiceService webServiceService,
            IGeneralVariableResolverService generalVariableResolverService,
            ILoggingHandler loggingHandler,
            ISmartpointCoreService smartpointCoreService,
            IEntityVariablesResolver entityVariablesResolver,
            IFormVariablesManager formVariablesManager,
            ICodeSnippetService codeSnippetService)
        {
            // Dependencies are stored as given and none is checked for null, so a missing service
            // only fails when a method that uses it runs.
            this.bookingFileService = bookingFileService;
            this.expressionEvaluatorService = expressionEvaluatorService;
            this.webServiceService = webServiceService;
            this.generalVariableResolverService = generalVariableResolverService;
            this.loggingHandler = loggingHandler;
            this.smartpointCoreService = smartpointCoreService;
            this.entityVariablesResolver = entityVariablesResolver;
            this.formVariablesManager = formVariablesManager;
            this.codeSnippetService = codeSnippetService;
        }

        #endregion Constructors
        
        #region Public Methods and Operators

        /// <inheritdoc />
        public void PopulateSessionVariables(DynamicFormViewModel viewModel)
        {
            // Lists run before strings: for an autocomplete whose source is another control,
            // PopulateLists builds its suggestions first and PopulateStrings then sets its value.
            this.PopulateLists(viewModel);
            this.PopulateStrings(viewModel);
        }

        /// <inheritdoc />
        public void PopulateWebServices(DynamicFormViewModel viewModel)
        {
            // Times the whole method, including gathering the calls; the elapsed time is logged at
            // the end only when no exception escaped.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Controls are gathered into calls in three ways below, and one control can join
            // several calls if it reaches more than one connection.
            var controlViewModels = viewModel.GroupViewModels.SelectMany(g => g.Controls);

            var calls = new List<WebServiceCall>();
            foreach (var cvm in controlViewModels)
            {
                // First source is the auto-populate session variable, used only when it names a
                // connection id and the connection object itself is loaded; a set id with a null
                // connection is skipped.
                if (cvm.control.AutoPopulateSource != null
                    && cvm.control.AutoPopulateSource.CorporateAccountSessionVariable != null)
                {
                    if (cvm.control.AutoPopulateSource.CorporateAccountSessionVariable.ExternalConnectionIdFky.HasValue)
                    {
                        var externalConnection = cvm.control.AutoPopulateSource.CorporateAccountSessionVariable.ExternalConnection;
                        if (externalConnection != null)
                        {
                            AddCall(externalConnection, cvm, calls);                            
                        }
                    }
                }

                // Second source is the connection behind the auto-populate source's external
                // connection parameter; its response supplies a text box value or a list control's
                // items.
                if (cvm.control.AutoPopulateSource != null && cvm.control.AutoPopulateSource.ExternalConnectionParameter != null)
                {
                    var externalConnection = cvm.control.AutoPopulateSource.ExternalConnectionParameter.ExternalConnection;
                    if (externalConnection != null)
                    {
                        AddCall(externalConnection, cvm, calls);                        
                    }
                }

                // Third source is the control's own session-variable connection; when results are
                // applied, a text box on this connection is recognised by comparing connections,
                // and its response is applied as validation data instead of a value.
                if (cvm.control.CorporateAccountSessionVariable != null && cvm.control.CorporateAccountSessionVariable.ExternalConnectionIdFky.HasValue
                    && cvm.control.CorporateAccountSessionVariable.ExternalConnection != null)
                {
                    AddCall(cvm.control.CorporateAccountSessionVariable.ExternalConnection, cvm, calls);
                }
            }

            try
            {
                // With no calls, neither the busy message nor the connection setup runs, but the
                // elapsed time is still logged.
                if (calls.Any())
                {
                    // HideBusy in the finally block pairs with this, so the busy state is cleared
                    // even when a web-service call throws.
                    this.smartpointCoreService.ShowBusy("Loading web services data");
                    // Changes a process-wide setting: every ServicePoint created afterwards in the
                    // process may open up to 50 concurrent connections, not only those used here.
                    ServicePointManager.DefaultConnectionLimit = 50;
                    // The calls run on worker threads; their results are written to the view
                    // models and groups afterwards, one call after another, on this thread.
                    var results = new ConcurrentDictionary<WebServiceCall, DataTable>();
                    // Each worker writes only its own key, so the concurrent dictionary needs no
                    // extra locking; an exception from any call surfaces as an AggregateException
                    // after the loop and the apply step below never runs.
                    Parallel.ForEach(
                        calls,
                        call =>
                        {
                            // A fresh parameter dictionary per call keeps the parallel workers
                            // from sharing state; it stays empty when the call is shared by
                            // several controls.
                            var parameters = new Dictionary<string, string>();
                            if (!string.IsNullOrEmpty(call.UniqueName))
                            {
                                parameters.Add(
                                    Uniquename,
                                    call.UniqueName);
                            }

                            results[call] = this.webServiceService.GetWebServiceData(call.ExternalConnection, parameters);
                        });
                    // Applied one call at a time in collection order on the calling thread, so
                    // view models and groups are only touched here; every call has a result entry
                    // because the parallel loop completed.
                    calls.ForEach(
                        call =>
                        {
                            var data = results[call];
                            // A null table leaves the call's controls and groups untouched.
                            if (data == null)
                            {
                                return;
                            }

                            // An empty response collapses every group that contains any control of
                            // this call, not just the controls; a call serving two controls in
                            // groups G1 and G2 hides both groups.
                            if (data.Rows.Count == 0 || data.Rows[0] == null)
                            {
                                // hide the web service controlgroups
                                viewModel.GroupViewModels.Where(g => g.Controls.Intersect(call.ViewModels).Any()).ToList().ForEach(g => g.GroupVisibilityViewModel.OverridenVisibility = Visibility.Collapsed);
                                return;
                            }

                            foreach (var controlViewModel in call.ViewModels)
                            {
                                // Each control must sit in exactly one group; Single throws if it
                                // is in none or in more than one.
                                var parent = viewModel.GroupViewModels.Single(g => g.Controls.Contains(controlViewModel));

                                // Only an explicit true IsList takes the list path; null or false
                                // falls through to the text box handling below.
                                if (call.ExternalConnection.IsList.HasValue)
                                {
                                    if (call.ExternalConnection.IsList.Value)
                                    {
                                        // only drops&radios are used for list web services

                                        var dvm = controlViewModel as DropdownViewModel;
                                        if (dvm != null)
                                        {
                                            this.PopulateListViewModel(dvm, data, call.ExternalConnection, parent);
                                            continue;
                                        }

                                        var rgvm = controlViewModel as RadioGroupViewModel;
                                        if (rgvm != null)
                                        {
                                            this.PopulateListViewModel(rgvm, data, call.ExternalConnection, parent);
                                            continue;
                                        }

                                        var avm = controlViewModel as AutocompleteViewModel;
                                        if (avm != null)
                                        {
                                            this.PopulateListViewModel(avm, data, call.ExternalConnection, parent);
                                            continue;
                                        }

                                        // A list response bound to any other control type is
                                        // ignored.
                                        continue;
                                    }
                                }

                                // Non-list responses are applied only to text boxes; any other
                                // control type is skipped with a trace warning.
                                var txvm = controlViewModel as TextBoxViewModel;
                                if (txvm == null)
                                {
                                    Trace.TraceWarning("Non list web service not associated to a TextBox");
                                    continue;
                                }

                                // The call's connection is compared with == to the text box's own
                                // session-variable connection, the same one added as the third
                                // source; a match means the response carries constraints rather
                                // than a value.
                                if (call != null &&
                                    txvm != null &&
                                     txvm.control != null &&
                                     txvm.control.CorporateAccountSessionVariable != null &&
                                     txvm.control.CorporateAccountSessionVariable.ExternalConnection == call.ExternalConnection)
                                {
                                    this.PopulateValidationData(txvm, data, parent);
                                }
                                else
                                {
                                    // Inout Web service
                                    this.PopulateTextBoxViewModel(txvm, data, parent);
                                }
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.smartpointCoreService.HideBusy();
            }

            // Reached only when nothing was rethrown; the time covers collecting the calls, the
            // requests and applying the results.
            this.loggingHandler.Log(LogLevel.Information, $"PNR Assist: Time loading web services: {stopwatch.ElapsedMilliseconds}ms");
        }

        /// <inheritdoc />
        public void SetUpBindings(DynamicFormViewModel viewModel)
        {
            // Each control is checked for two independent links, so one control can receive both.
            var cvms = viewModel.GroupViewModels.SelectMany(v => v.Controls.Select(c => c));
            foreach (var cvm in cvms)
            {
                if (!string.IsNullOrEmpty(cvm.control.AutoCalculateFrom))
                {
                    // Controls with an AutoCalculateFrom expression get a Binder built from the
                    // form and the evaluation services; the Binder is created for what its
                    // constructor does and no reference to it is kept here.
                    new Binder(cvm, viewModel, this.expressionEvaluatorService, this.generalVariableResolverService, this.formVariablesManager);
                }

                if (cvm.control.AutoPopulateSource != null && cvm.control.AutoPopulateSource.Control != null)
                {
                    // The source control is looked up by unique name in the same form; if none is
                    // found, no link is made and nothing is reported.
                    var otherViewModel = this.formVariablesManager.GetViewModelByUniqueName(viewModel, cvm.control.AutoPopulateSource.Control.UniqueName);

                    if (otherViewModel != null)
                    {
                        // The found control's view model is passed first and the current control's
                        // view model second.
                        new Binder(otherViewModel, cvm);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void PrepopulateFormFromCommands(DynamicFormViewModel dynamicFormViewModel, AccountActivity flowActivity)
        {
            // Only actions whose Action equals "A" take part; the parent activity's actions are
            // appended after the activity's own, so in each phase they run later and find entries
            // already used by the child's commands marked as processed.
            const string actionType = "A";
            var actions = new List<AccountActivityAction>();
            
            actions.AddRange(flowActivity.AccountActivityAction.Where(a => a.Action.Equals(actionType)));
            if (flowActivity.ParentAccountActivity != null)
            {
                actions.AddRange(flowActivity.ParentAccountActivity.AccountActivityAction.Where(a => a.Action.Equals(actionType)));
            }

            // Shared by all three phases below; holds key plus value of each booking entry that
            // filled the form, so later commands skip it.
            var processedPnrCommands = new List<string>();
            List<AccountActivityActionCommand> commands;

            foreach (var action in actions)
            {
                // The action's condition is matched against the form to get contexts, and every
                // command of the action runs once per context, so two contexts and three commands
                // give six fill attempts.
                var matchedContext = this.formVariablesManager.GetTextContext(action.Condition, dynamicFormViewModel);
                if (matchedContext != null)
                {
                    foreach (var cntxt in matchedContext.ToList())
                    {
                        if (action.AccountActivityActionCommand != null)
                        {
                            foreach (var command in action.AccountActivityActionCommand)
                            {
                                this.PrepopulateFromCommand(dynamicFormViewModel, command, cntxt, processedPnrCommands);
                            }
                        }
                    }
                }
            }

            // Second phase takes the non-Editable commands of ALWAYS actions, each run through its
            // own text contexts or with no context; Condition must be non-null here because Equals
            // is called on it.
            commands = actions
               .Where(a => a.Condition.Equals("ALWAYS", StringComparison.InvariantCultureIgnoreCase))
               .SelectMany(a => a.AccountActivityActionCommand.Where(c => c.IsEditable != eEditable.Editable))
               .ToList();
            this.PrepopulateCommandList(dynamicFormViewModel, commands, processedPnrCommands);

            // Third phase takes the non-Editable commands of conditional actions; conflicting
            // groups are settled first, so the commands chosen there claim their entries before
            // the plain list run goes through all these commands with the same shared list.
            commands = actions
               .Where(a => !a.Condition.Equals("ALWAYS", StringComparison.InvariantCultureIgnoreCase))
               .SelectMany(a => a.AccountActivityActionCommand.Where(c => c.IsEditable != eEditable.Editable))
               .ToList();
            this.PrepopulateConflictingCommands(dynamicFormViewModel, commands, processedPnrCommands, actions);
            this.PrepopulateCommandList(dynamicFormViewModel, commands, processedPnrCommands);
        }

        /// <inheritdoc />
        public void PopulateStringCodeSnippets(DynamicFormViewModel viewModel)
        {
            // Tolerates a null form or group list; controls without a source or without a snippet
            // id are skipped.
            if (viewModel != null && viewModel.GroupViewModels != null)
            {
                // ToList takes a snapshot of the controls before any snippet runs.
                foreach (var controlViewModel in viewModel.GroupViewModels.SelectMany(g => g.Controls).ToList())
                {
                    if (controlViewModel != null && controlViewModel.control != null && controlViewModel.control.AutoPopulateSource != null)
                    {
                        if (controlViewModel.control.AutoPopulateSource.CodeSnippetIdFky.HasValue)
                        {
                            // The nullable id is passed to GetCodeSnippet as is, and the snippet
                            // text is executed with a null argument.
                            var codeSnippet = this.codeSnippetService.GetCodeSnippet(controlViewModel.control.AutoPopulateSource.CodeSnippetIdFky).Snippet;
                            var result = CodeExecutionHelper.Execute(codeSnippet, null);
                            if (result != null)
                            {
                                var resultStr = result as string;
                                // Only a string result is used, upper-cased with the current
                                // culture; null and other result types leave the value unchanged.
                                if (resultStr != null)
                                {
                                    controlViewModel.Value = resultStr.ToUpper();
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <inheritdoc />
        public void PopulateListCodeSnippets(DynamicFormViewModel viewModel)
        {
            // Only radio groups, dropdowns and autocompletes are considered; a snippet for them
            // must return a sequence of string key/value pairs.
            foreach (var controlViewModel in viewModel.GroupViewModels.SelectMany(g => g.Controls).ToList().Where(v => v is RadioGroupViewModel || v is DropdownViewModel || v is AutocompleteViewModel))
            {
                if (controlViewModel.control.AutoPopulateSource != null)
                {
                    if (controlViewModel.control.AutoPopulateSource.CodeSnippetIdFky.HasValue)
                    {
                        var codeSnippet = this.codeSnippetService.GetCodeSnippet(controlViewModel.control.AutoPopulateSource.CodeSnippetIdFky).Snippet;
                        // The as-cast gives null both when the snippet returns null and when it
                        // returns any other type.
                        var result = CodeExecutionHelper.Execute(codeSnippet, null) as IEnumerable<KeyValuePair<string, string>>;

                        // A radio group without a usable result is hidden, while a dropdown or
                        // autocomplete keeps its existing items.
                        if (result == null
                            && controlViewModel is RadioGroupViewModel)
                        {
                            controlViewModel.Visibility = Visibility.Collapsed;
                        }
                        else if (result != null)
                        {
                            // Materialised once, so each overload receives a list rather than
                            // enumerating the snippet's result again.
                            var resultList = result.ToList();

                            if (controlViewModel is RadioGroupViewModel)
                            {
                                this.PopulateListViewModelWith(resultList, controlViewModel as RadioGroupViewModel);
                            }

                            if (controlViewModel is AutocompleteViewModel)
                            {
                                this.PopulateListViewModelWith(resultList, controlViewModel as AutocompleteViewModel);
                            }

                            if (controlViewModel is DropdownViewModel)
                            {
                                this.PopulateListViewModelWith(resultList, controlViewModel as DropdownViewModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepopulates the conflicting commands.
        /// </summary>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <param name="commands">The commands.</param>
        /// <param name="processedPnrCommands">The processed PNR commands list.</param>
        /// <param name="actions">All the conditional commands.</param>
        private void PrepopulateConflictingCommands(DynamicFormViewModel dynamicFormViewModel, List<AccountActivityActionCommand> commands, List<string> processedPnrCommands, List<AccountActivityAction> actions)
        {
            // Commands are grouped by their text with every PnrAssistVariableRegx match replaced
            // by "|", so commands that differ only in the matched parts fall into one group; only
            // groups of two or more count as conflicting.
            foreach (var group in commands.GroupBy(c => Constants.PnrAssistVariableRegx.Replace(c.Command, "|")).ToList().Where(g => g.Count() > 1))
            {
                // Counts unprocessed booking entries matching the first command's pattern; the
                // group is settled here only when there are no more free entries than commands, so
                // two commands with one free entry qualify, while three free entries do not.
                if (this.bookingFileService.GetEntriesFromPattern(group.First().Command).Where(c => !processedPnrCommands.Contains(c.Key + c.Value)).Count() <= group.Count())
                {
                    // Collects the actions owning any command of the group; their conditions
                    // decide which commands may claim the limited entries.
                    var validActions = actions.Where(a => a.AccountActivityActionCommand.Any(c => group.ToList().Contains(c))).ToList();
                    var evaledActions = new List<KeyValuePair<bool, AccountActivityAction>>();
                    foreach (AccountActivityAction action in validActions)
                    {
                        // The condition is resolved without a context, with "CONDITION" as the
                        // empty-field action, then evaluated as a boolean.
                        var resolvedText = this.ResolveText(action.Condition, null, dynamicFormViewModel, "CONDITION");
                        var result = this.expressionEvaluatorService.EvaluateBooleanExpression(resolvedText);
                        evaledActions.Add(new KeyValuePair<bool, AccountActivityAction>(result, action));
                    }

                    // Only a mixed outcome acts here; if every condition is true or none is,
                    // nothing happens, and PrepopulateCommandList later handles these commands in
                    // order.
                    if (!evaledActions.All(c => c.Key))
                    {
                        if (evaledActions.Any(c => c.Key))
                        {
                            foreach (var action in evaledActions.Where(ar => ar.Key))
                            {
                                // From each action whose condition is true, only commands whose
                                // normalised text equals the group key run, with no context, so
                                // those commands claim the entries first.
                                action.Value.AccountActivityActionCommand.Where(c => @group.Key.Equals(Constants.PnrAssistVariableRegx.Replace(c.Command, "|"))).ToList().ForEach(c => this.PrepopulateFromCommand(dynamicFormViewModel, c, null, processedPnrCommands));
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// The prepopulate command list.
        /// </summary>
        /// <param name="dynamicFormViewModel">
        /// The dynamic form view model.
        /// </param>
        /// <param name="commands">
        /// The commands.
        /// </param>
        /// <param name="processedPnrCommands">
        /// The processed PNR Commands.
        /// </param>
        private void PrepopulateCommandList(DynamicFormViewModel dynamicFormViewModel, List<AccountActivityActionCommand> commands, List<string> processedPnrCommands)
        {
            // Commands that match text contexts run once per context, and the others run once
            // without a context; a non-null but empty context list gives no attempt at all because
            // of the continue.
            foreach (var command in commands)
            {
                var matchedContext = this.formVariablesManager.GetTextContext(command.Command, dynamicFormViewModel);
                if (matchedContext != null)
                {
                    foreach (var c in matchedContext)
                    {
                        this.PrepopulateFromCommand(dynamicFormViewModel, command, c, processedPnrCommands);
                    }

                    continue;
                }

                this.PrepopulateFromCommand(dynamicFormViewModel, command, null, processedPnrCommands);
            }
        }

        /// <summary>
        /// The resolve text.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="cntxt">
        /// The cntxt.
        /// </param>
        /// <param name="emptyFieldAction"></param>
        /// <returns>
        /// The System.String.
        /// </returns>
        protected string ResolveText(string text, object cntxt, DynamicFormViewModel dynamicFormViewModel, string emptyFieldAction = null)
        {
            // Steps run in a fixed order, each on the previous output: general variables, then
            // form variables without a context, then with a context, context variables, form
            // variables again with the context, and the entity's contextual variables last.
            text = this.generalVariableResolverService.ResolveText(text, null);
            text = this.formVariablesManager.ResolveFormVariables(text, dynamicFormViewModel, null, emptyFieldAction);

            // With a null context only the first two steps apply, as when conflicting conditions
            // are resolved.
            if (cntxt != null)
            {
                text = this.formVariablesManager.ReplaceContextVariables(text, dynamicFormViewModel, cntxt);
                text = this.formVariablesManager.ResolveFormVariables(text, dynamicFormViewModel, cntxt, emptyFieldAction);
                text = this.entityVariablesResolver.ResolveContextualVariables(text, cntxt);
            }

            return text;
        }

        /// <summary>
        /// The prepopulate full PNR commands.
        /// </summary>
        /// <param name="dynamicFormViewModel">
        /// The dynamic form view model.
        /// </param>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <param name="processedPnrCommands">
        /// The processed PNR Commands.
        /// </param>
        private void PrepopulateFromCommand(DynamicFormViewModel dynamicFormViewModel, AccountActivityActionCommand command, object context, List<string> processedPnrCommands)
        {
            try
            {
                // Form variables are resolved with the given context before the text is used as a
                // pattern for booking-file entries.
                var resolvedCommand = this.formVariablesManager.ResolveFormVariables(command.Command, dynamicFormViewModel, context, null, true);
                // Takes the first matching entry whose key plus value is not in the processed
                // list; with none left, FirstOrDefault yields a default pair whose Value is null.
                var cryptic = this.bookingFileService.GetEntriesFromPattern(resolvedCommand).FirstOrDefault(c => !processedPnrCommands.Contains(c.Key + c.Value));

                // Null or empty entry text means there is nothing to fill and nothing is recorded.
                if (!string.IsNullOrEmpty(cryptic.Value))
                {
                    var result = this.formVariablesManager.FillFormFromCommand(dynamicFormViewModel, command, cryptic.Value, context);
                    if (result)
                    {
                        // Recorded only after a successful fill, so a failed fill leaves the entry
                        // available to a later command.
                        processedPnrCommands.Add(cryptic.Key + cryptic.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the command text and not rethrown, so one failing command
                // does not stop the remaining commands or phases.
                this.loggingHandler.Log(ex, string.Format(Resources.Error_prepopulating_the_form_from_the_command__0_, command.Command));
            }
        }

        /// <summary>
        /// The populate text box view model.
        /// </summary>
        /// <param name="textBoxViewModel">
        /// The text box view model.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        private void PopulateTextBoxViewModel(TextBoxViewModel textBoxViewModel, DataTable data, ControlsGroupViewModel parent)
        {
            // The response's table name replaces the group label only when the control asks for it
            // and the name is non-empty.
            if (textBoxViewModel.control.UseGroupLabelfromWs)
            {
                if (!string.IsNullOrEmpty(data.TableName))
                {
                    parent.Label = data.TableName;
                }
            }

            // Without an external connection parameter there is no column to read, as for a text
            // box that joined the call only through its auto-populate session variable.
            if (textBoxViewModel.control.AutoPopulateSource.ExternalConnectionParameter == null)
            {
                return;
            }

            var parameterName = textBoxViewModel.control.AutoPopulateSource.ExternalConnectionParameter.ParameterName;
            // A parameter name with a slash or dot path is reduced to the first run of letters
            // after a separator, so "Result.Name" reads column "Name".
            if (Regex.IsMatch(parameterName, ChildNodeParamExp))
            {
                parameterName = Regex.Match(parameterName, ChildNodeParamExp).Groups["ChildNode"].Value.Trim();
            }
            // The caller has already checked that a first row exists; only that row is read.
            var row = data.Rows[0];

            // The DataRow indexer throws if the column is missing, and a DBNull or non-string cell
            // gives null through the as-cast.
            textBoxViewModel.Value = row[parameterName] as string;
        }

        /// <summary>
        /// The populate list view model with.
        /// </summary>
        /// <param name="collection">
        /// The collection.
        /// </param>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        private void PopulateListViewModelWith(IEnumerable<KeyValuePair<string, string>> collection, DropdownViewModel viewModel)
        {
            // The item list is replaced, not appended to; each pair's Value is passed as the first
            // ComboboxItem argument and its Key as the second, both upper-cased with the current
            // culture.
            viewModel.ComboboxItems = new List<ComboboxItem<string>>();

            foreach (var c in collection.Select(keyValuePair => new ComboboxItem<string>(keyValuePair.Value.ToUpper(), keyValuePair.Key.ToUpper())))
            {
                viewModel.ComboboxItems.Add(c);
            }
        }

        /// <summary>
        /// The populate list view model with.
        /// </summary>
        /// <param name="collection">
        /// The collection.
        /// </param>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        private void PopulateListViewModelWith(IEnumerable<KeyValuePair<string, string>> collection, RadioGroupViewModel viewModel)
        {
            // A new collection replaces the old one; each pair's Value becomes the item value and
            // its Key the description, both upper-cased.
            viewModel.Items = new System.Collections.ObjectModel.ObservableCollection<ControlItem<string>>();

            foreach (var c in collection.Select(keyValuePair => new ControlItem<string>(keyValuePair.Value.ToUpper()) { Description = keyValuePair.Key.ToUpper() }))
            {
                viewModel.Items.Add(c);
            }
        }

        /// <summary>
        /// The populate list view model with.
        /// </summary>
        /// <param name="collection">
        /// The collection.
        /// </param>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        private void PopulateListViewModelWith(IEnumerable<KeyValuePair<string, string>> collection, AutocompleteViewModel viewModel)
        {
            // Uses the same mapping as the dropdown overload, and replaces the suggestion list
            // instead of appending to it.
            viewModel.SuggestionList = new List<ComboboxItem<string>>();

            foreach (var c in collection.Select(keyValuePair => new ComboboxItem<string>(keyValuePair.Value.ToUpper(), keyValuePair.Key.ToUpper())))
            {
                viewModel.SuggestionList.Add(c);
            }
        }

        /// <summary>
        /// The populate list view model.
        /// </summary>
        /// <param name="dropdownViewModel">
        /// The drop down view model.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="externalConnection">
        /// The external connection.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        private void PopulateListViewModel(DropdownViewModel dropdownViewModel,
                                           DataTable data,
                                           ExternalConnection externalConnection,
                                           ControlsGroupViewModel parent)
        {
            // Uses the same label rule as for text boxes: a non-empty table name becomes the group
            // label when the control asks for it.
            if (dropdownViewModel.control.UseGroupLabelfromWs)
            {
                if (!string.IsNullOrEmpty(data.TableName))
                {
                    parent.Label = data.TableName;
                }
            }

            var collection = new List<KeyValuePair<string, string>>();
            // Output parameters are matched case-insensitively on ParameterValue: CODE or VALUE
            // marks the code column and Description marks the description column; SingleOrDefault
            // throws if two output parameters claim the same role.
            var codeParameter = externalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
                                                                            .SingleOrDefault(c => c.ParameterValue.Equals("CODE", StringComparison.InvariantCultureIgnoreCase) ||
                                                                                                  c.ParameterValue.Equals("VALUE", StringComparison.InvariantCultureIgnoreCase));
            var descriptionParameter = externalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
                                                                               .SingleOrDefault(c => c.ParameterValue.Equals("Description", StringComparison.InvariantCultureIgnoreCase));

            // Both roles must exist and each ParameterName must be a column of the response;
            // otherwise the existing items stay and only a trace warning is written.
            if (codeParameter != null && descriptionParameter != null
                && data.Columns.Contains(codeParameter.ParameterName) && data.Columns.Contains(descriptionParameter.ParameterName))
            {
                // The list is replaced only after the column check passes, so a mismatching
                // response never clears it.
                dropdownViewModel.ComboboxItems = new List<ComboboxItem<string>>();

                // A blank first item is added only when the flag is explicitly true.
                if (externalConnection.IsDefaultValueListInPlugin.HasValue)
                {
                    if (externalConnection.IsDefaultValueListInPlugin.Value)
                    {
                        dropdownViewModel.ComboboxItems.Add(new ComboboxItem<string>(string.Empty, Resources.EmptyDropdownItemText));
                    }
                }

                if (data.Rows.Count > 0)
                {
                    // Extract the codes and descriptions and sanitize them
                    foreach (DataRow row in data.Rows)
                    {
                        // ToString turns DBNull cells into empty strings, so rows with missing
                        // values still produce items.
                        var code = row[codeParameter.ParameterName].ToString();
                        var description = row[descriptionParameter.ParameterName].ToString();
                        collection.Add(new KeyValuePair<string, string>(code, description));
                    }

                    // Duplicates are removed on code and description together, keeping
                    // first-appearance order, so rows (a,X),(a,X),(a,Y) give two items; both parts
                    // are upper-cased with the invariant culture.
                    foreach (var keyValuePair in collection.GroupBy(x => new { x.Key, x.Value }).Select(g => g.First()).ToList())
                    {
                        dropdownViewModel.ComboboxItems.Add(new ComboboxItem<string>(keyValuePair.Key.ToUpper(CultureInfo.InvariantCulture), keyValuePair.Value.ToUpper(CultureInfo.InvariantCulture)));
                    }
                }
            }
            else
            {
                Trace.TraceWarning("Web service output parameters mismatch with the response");
            }
        }

        /// <summary>
        /// The populate list view model.
        /// </summary>
        /// <param name="groupViewModel">
        /// The group view model.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="externalConnection">
        /// The external connection.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        private void PopulateListViewModel(RadioGroupViewModel groupViewModel,
                                           DataTable data,
                                           ExternalConnection externalConnection,
                                           ControlsGroupViewModel parent)
        {
            // Follows the dropdown overload but fills radio items, and afterwards restores a
            // selection from the current value.
            if (groupViewModel.control.UseGroupLabelfromWs)
            {
                if (!string.IsNullOrEmpty(data.TableName))
                {
                    parent.Label = data.TableName;
                }
            }

            var collection = new List<KeyValuePair<string, string>>();
            var codeParameter = externalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
                                                                            .SingleOrDefault(c => c.ParameterValue.Equals("CODE", StringComparison.InvariantCultureIgnoreCase) ||
                                                                                                  c.ParameterValue.Equals("VALUE", StringComparison.InvariantCultureIgnoreCase));
            var descriptionParameter = externalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
                                                                               .SingleOrDefault(c => c.ParameterValue.Equals("Description", StringComparison.InvariantCultureIgnoreCase));

            if (codeParameter != null && descriptionParameter != null
                && data.Columns.Contains(codeParameter.ParameterName) && data.Columns.Contains(descriptionParameter.ParameterName))
            {
                groupViewModel.Items = new System.Collections.ObjectModel.ObservableCollection<ControlItem<string>>();

                if (externalConnection.IsDefaultValueListInPlugin.HasValue)
                {
                    if (externalConnection.IsDefaultValueListInPlugin.Value)
                    {
                        groupViewModel.Items.Add(new ControlItem<string>(string.Empty) { Description = Resources.EmptyDropdownItemText });
                    }
                }

                if (data.Rows.Count > 0)
                {
                    // Extract the codes and descriptions and sanitize them
                    foreach (DataRow row in data.Rows)
                    {
                        var code = row[codeParameter.ParameterName].ToString();
                        var description = row[descriptionParameter.ParameterName].ToString();
                        collection.Add(new KeyValuePair<string, string>(code, description));
                    }

                    foreach (var keyValuePair in collection.GroupBy(x => new { x.Key, x.Value }).Select(g => g.First()).ToList())
                    {
                        groupViewModel.Items.Add(new ControlItem<string>(keyValuePair.Key.ToUpper(CultureInfo.InvariantCulture)) { Description = keyValuePair.Value.ToUpper(CultureInfo.InvariantCulture) });
                    }
                }

                // When nothing is selected yet, the first item whose Value equals the control's
                // current Value is selected; the comparison is case-sensitive, so a lower-case
                // value never matches the upper-cased items.
                if (groupViewModel.SelectedItem == null && groupViewModel.Items.Any(x => x != null && x.Value.Equals(groupViewModel.Value)))
                {
                    groupViewModel.SelectedItem = groupViewModel.Items.First(x => x.Value.Equals(groupViewModel.Value));
                }
            }
            else
            {
                Trace.TraceWarning("Web service output parameters mismatch with the response");
            }
        }

        /// <summary>
        /// The populate list view model.
        /// </summary>
        /// <param name="autocompleteViewModel">
        /// The group view model.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="externalConnection">
        /// The external connection.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        private void PopulateListViewModel(AutocompleteViewModel autocompleteViewModel,
                                           DataTable data,
                                           ExternalConnection externalConnection,
                                           ControlsGroupViewModel parent)
        {
            // Follows the dropdown overload but writes to the suggestion list; no default
            // selection is made.
            if (autocompleteViewModel.control.UseGroupLabelfromWs)
            {
                if (!string.IsNullOrEmpty(data.TableName))
                {
                    parent.Label = data.TableName;
                }
            }

            var collection = new List<KeyValuePair<string, string>>();
            var codeParameter = externalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
                                                                            .SingleOrDefault(c => c.ParameterValue.Equals("CODE", StringComparison.InvariantCultureIgnoreCase) ||
                                                                                                  c.ParameterValue.Equals("VALUE", StringComparison.InvariantCultureIgnoreCase));
            var descriptionParameter = externalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
                                                                               .SingleOrDefault(c => c.ParameterValue.Equals("Description", StringComparison.InvariantCultureIgnoreCase));

            if (codeParameter != null && descriptionParameter != null
                && data.Columns.Contains(codeParameter.ParameterName) && data.Columns.Contains(descriptionParameter.ParameterName))
            {
                autocompleteViewModel.SuggestionList = new List<ComboboxItem<string>>();

                if (externalConnection.IsDefaultValueListInPlugin.HasValue)
                {
                    if (externalConnection.IsDefaultValueListInPlugin.Value)
                    {
                        autocompleteViewModel.SuggestionList.Add(new ComboboxItem<string>(string.Empty, Resources.EmptyDropdownItemText));
                    }
                }

                if (data.Rows.Count > 0)
                {
                    // Extract the codes and descriptions and sanitize them
                    foreach (DataRow row in data.Rows)
                    {
                        var code = row[codeParameter.ParameterName].ToString();
                        var description = row[descriptionParameter.ParameterName].ToString();
                        collection.Add(new KeyValuePair<string, string>(code, description));
                    }

                    foreach (var keyValuePair in collection.GroupBy(x => new { x.Key, x.Value }).Select(g => g.First()).ToList())
                    {
                        autocompleteViewModel.SuggestionList.Add(new ComboboxItem<string>(keyValuePair.Key.ToUpper(CultureInfo.InvariantCulture), keyValuePair.Value.ToUpper(CultureInfo.InvariantCulture)));
                    }
                }
            }
            else
            {
                Trace.TraceWarning("Web service output parameters mismatch with the response");
            }
        }

        /// <summary>
        /// Gets the input validation e constraints and cam tooltip.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="data"></param>
        /// <param name="parent"></param>
        private void PopulateValidationData(TextBoxViewModel viewModel, DataTable data, ControlsGroupViewModel parent)
        {
            // Reads only the first row; each recognised column name sets one constraint and adds a
            // "Name: value" entry to the tooltip, while unrecognised columns are skipped.
            var toolTipBuilder = new StringBuilder();
            var row = data.Rows[0];
            // The table's last column marks the entry that gets no trailing line break.
            var lastColumn = data.Columns[data.Columns.Count - 1];

            foreach (DataColumn column in data.Columns)
            {
                switch (column.ColumnName)
                {
                    case "Minimum":
                        if (row[column.ColumnName] == null) continue;
                        var minStr = row[column.ColumnName] as string;
                        int min;

                        // A missing or non-numeric value clears the limit to null, because the
                        // as-cast yields null for DBNull and TryParse then fails; "3" gives a
                        // minimum of 3.
                        viewModel.MinimumCharacters = int.TryParse(minStr, out min) ? (int?) min : null;
                        this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, minStr);
                        break;
                    case "Maximum":
                        if (row[column.ColumnName] == null) continue;
                        var maxStr = row[column.ColumnName] as string;
                        int max;

                        viewModel.MaximumCharacters = int.TryParse(maxStr, out max) ? (int?) max : null;
                        this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, maxStr);
                        break;
                    case "InputType":
                        // Input type and mandatory values that are null or empty skip the column
                        // entirely, leaving both the control and the tooltip without that entry.
                        var inputTypeStr = row[column.ColumnName] as string;
                        if (string.IsNullOrEmpty(inputTypeStr)) continue;

                        this.SetInputType(viewModel, inputTypeStr);
                        this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, inputTypeStr);
                        break;
                    case "Mandatory":
                        var mandatoryStr = row[column.ColumnName] as string;
                        if (string.IsNullOrEmpty(mandatoryStr)) continue;

                        this.SetMandatory(viewModel, mandatoryStr);
                        this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, mandatoryStr);
                        break;
                    case "RegEx":
                        // The expression is copied as is, including null, which replaces any
                        // earlier expression.
                        viewModel.RegularExpression = row[column.ColumnName] as string;
                        this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, viewModel.RegularExpression);
                        break;
                    case "Label":
                        // Without UseLabelfromService the group label is kept and only shown in
                        // the tooltip; with it, the response's label overwrites the group label.
                        if (!viewModel.control.UseLabelfromService)
                        {
                            this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, parent.Label); //For Non Service-Driven control, no need to fetch Label from service response.
                            break;
                        }
                        parent.Label = row[column.ColumnName] as string;
                        this.AddPropertyToTooltip(toolTipBuilder, column, lastColumn, parent.Label);
                        break;
                    default:
                        continue;
                }
            }

            // The tooltip is replaced; if the last column is unrecognised, the text ends with a
            // line break.
            viewModel.ToolTip = toolTipBuilder.ToString();
        }

        /// <summary>
        /// Adds the property to tooltip.
        /// </summary>
        /// <param name="toolTipBuilder">Tool tip builder.</param>
        /// <param name="currentColumn">Current column.</param>
        /// <param name="lastColumn">Last column.</param>
        /// <param name="value">Value.</param>
        private void AddPropertyToTooltip(StringBuilder toolTipBuilder, DataColumn currentColumn, DataColumn lastColumn,
                                          string value)
        {
            // Every entry except the last column's is followed by a newline, so "Minimum: 3" ends
            // with a line break while a final "Label: Name" does not.
            if (currentColumn != lastColumn)
            {
                toolTipBuilder.Append(currentColumn.ColumnName + ": " + value + Environment.NewLine);
            }
            else
            {
                toolTipBuilder.Append(currentColumn.ColumnName + ": " + value);
            }
        }

        /// <summary>
        /// Sets the mandatory for the view model.
        /// </summary>
        /// <param name="viewModel">View model</param>
        /// <param name="value">Value</param>
        private void SetMandatory(ControlViewModelBase viewModel, string value)
        {
            // Only "true" or "false", in any letter case, change the flag; any other text leaves
            // IsMandatory as it was.
            if (value.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                viewModel.IsMandatory = true;
            }
            else if (value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
            {
                viewModel.IsMandatory = false;
            }
        }

        /// <summary>
        /// Sets the input type for the view model.
        /// </summary>
        /// <param name="viewModel">View model</param>
        /// <param name="value">Value</param>
        private void SetInputType(TextBoxViewModel viewModel, string value)
        {
            // The four known input-type names map to value-type codes after upper-casing; any
            // other name leaves ValueType unchanged.
            switch (value.ToUpperInvariant())
            {
                case "NUMERIC":
                    viewModel.ValueType = "N";
                    break;
                case "ALPHANUMERIC":
                    viewModel.ValueType = "ANO";
                    break;
                case "ALPHA":
                    viewModel.ValueType = "A";
                    break;
                case "EMAIL":
                    viewModel.ValueType = "E";
                    break;
            }
        }

        /// <summary>
        /// The add call.
        /// </summary>
        /// <param name="externalConnection">
        /// The external connection.
        /// </param>
        /// <param name="cvm">
        /// The control view model.
        /// </param>
        /// <param name="callList">
        /// The call list.
        /// </param>
        private static void AddCall(ExternalConnection externalConnection,
                                    ControlViewModelBase cvm,
                                    List<WebServiceCall> callList)
        {
            // An empty unique name means the call is shared by every control that uses this
            // connection.
            var uniqueName = string.Empty;
            // The token anywhere in any parameter value makes the call per control: controls A and
            // B on such a connection produce two calls named "A" and "B", while without the token
            // they share one call.
            if (externalConnection.ExternalConnectionParameter.Any(c => c.ParameterValue.Contains(Uniquename)))
            {
                uniqueName = cvm.UniqueName;
            }

            // The connection is compared with == and the name exactly; new calls are added only
            // when no match exists, so at most one match can be found.
            var exists = callList.SingleOrDefault(c => c.ExternalConnection == externalConnection && c.UniqueName.Equals(uniqueName));
            if (exists != null)
            {
                // A control that reaches the same connection through two sources is added to the
                // list twice and is applied twice, though the request itself still runs once.
                exists.ViewModels.Add(cvm);
            }
            else
            {
                var call = new WebServiceCall { ExternalConnection = externalConnection, UniqueName = uniqueName };
                call.ViewModels.Add(cvm);
                callList.Add(call);
            }
        }

        /// <summary>
        /// Handles filling the text boxes with user/agent information.
        /// </summary>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        private void PopulateStrings(DynamicFormViewModel viewModel)
        {
            // Only text boxes and autocompletes are considered, and the query is evaluated lazily
            // while the loop runs.
            var controlViewModels = viewModel.GroupViewModels.SelectMany(g => g.Controls.Where(c => c is TextBoxViewModel || c is AutocompleteViewModel));

            foreach (var cvm in controlViewModels)
            {
                if (cvm.control.AutoPopulateSource != null)
                {
                    var autoPopulate = cvm.control.AutoPopulateSource;
                    // A String session variable with details fills the value from the first
                    // detail's Description, resolved as composite marking against the current
                    // booking file.
                    if (autoPopulate.CorporateAccountSessionVariable != null && autoPopulate.CorporateAccountSessionVariable.SessionVariableDetail != null &&
                        autoPopulate.CorporateAccountSessionVariable.SessionVariable != null && autoPopulate.CorporateAccountSessionVariable.SessionVariable.Type == "String")
                    {
                        var firstSessionVariableDetail = autoPopulate.CorporateAccountSessionVariable.SessionVariableDetail.FirstOrDefault();
                        if (firstSessionVariableDetail != null)
                        {
                            cvm.Value = this.bookingFileService.GetTextFromCompositeMarking(firstSessionVariableDetail.Description, this.bookingFileService.CurrentBookingFile);
                        }
                    }
                    else if (autoPopulate.Control != null && autoPopulate.Field != null && autoPopulate.Field.Equals("%", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Otherwise a source control with Field "%" supplies the global variable
                        // named after its unique name, so "DEPT" resolves "%GLOBAL.DEPT%"; this
                        // branch also runs when a session variable exists but is not of type
                        // String.
                        cvm.Value = this.generalVariableResolverService.ResolveText("%GLOBAL." + autoPopulate.Control.UniqueName + "%", null);    
                    }
                }
            }
        }

        /// <summary>
        /// The populate lists.
        /// </summary>
        /// <param name="viewModel">
        /// The view model.
        /// </param>
        private void PopulateLists(DynamicFormViewModel viewModel)
        {
            // Both queries are lazy, and each loop below enumerates only its own query.
            var dropDownControls = viewModel.GroupViewModels.SelectMany(g => g.Controls.OfType<DropdownViewModel>());
            var autocompleteControls = viewModel.GroupViewModels.SelectMany(g => g.Controls.OfType<AutocompleteViewModel>());

            foreach (var dvm in dropDownControls)
            {
                if (dvm.control.AutoPopulateSource != null)
                {
                    var autoPopulate = dvm.control.AutoPopulateSource;
                    if (autoPopulate.CorporateAccountSessionVariable != null && autoPopulate.CorporateAccountSessionVariable.SessionVariableDetail != null)
                    {
                        // Dropdown items come from the session variable's details in RowOrder
                        // order, whatever the variable's type, with Code and Description as the
                        // item arguments; the list is replaced.
                        dvm.ComboboxItems = autoPopulate.CorporateAccountSessionVariable.SessionVariableDetail.OrderBy(i => i.RowOrder).Select(s => new ComboboxItem<string>(s.Code, s.Description)).ToList();
                    }
                }
            }

            foreach (var avm in autocompleteControls)
            {
                if (avm.control.AutoPopulateSource != null)
                {
                    var autoPopulate = avm.control.AutoPopulateSource;
                    if (autoPopulate.CorporateAccountSessionVariable != null && autoPopulate.CorporateAccountSessionVariable.SessionVariableDetail != null &&
                        autoPopulate.CorporateAccountSessionVariable.SessionVariable != null && autoPopulate.CorporateAccountSessionVariable.SessionVariable.Type == "List")
                    {
                        // Autocompletes use the details only when the type is "List"; the first
                        // item then becomes the default description and value.
                        avm.SuggestionList = autoPopulate.CorporateAccountSessionVariable.SessionVariableDetail.OrderBy(i => i.RowOrder).Select(s => new ComboboxItem<string>(s.Code, s.Description)).ToList();

                        if (avm.SuggestionList != null && avm.SuggestionList.Any())
                        {
                            avm.Description = avm.SuggestionList.FirstOrDefault().Description;
                            avm.Value = avm.SuggestionList.FirstOrDefault().Value;
                        }
                    }
                    else if (autoPopulate.Control != null && autoPopulate.Field != null && autoPopulate.Field.Equals("%", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A source control with Field "%" supplies its items ordered by RowOrder,
                        // passing Text first and Value second; no default value is set here.
                        avm.SuggestionList = autoPopulate.Control.ControlSourceItems.OrderBy(i => i.RowOrder).Select(s => new ComboboxItem<string>(s.Text, s.Value)).ToList();
                    }
                }
            }
        }

        #endregion
    }
}
