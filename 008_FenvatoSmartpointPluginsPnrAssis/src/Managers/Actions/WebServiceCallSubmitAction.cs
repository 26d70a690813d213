/*
 * A submit action that calls an action's external web service with parameters built from the form,
 * then writes the results back into form controls. ExecuteCustomTask starts the host entry session
 * and hands off to CallActionWebService. That method decides how many service calls to make: one
 * with the given context, one per item of a context collection found through the parameters, or
 * one with a null context. Each call resolves the input parameters in three passes and fetches a
 * DataTable. In list mode it refills a list control with Code/Description pairs from every row. It
 * then copies the first row's output columns into the controls named by the output parameters.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Fenvato.Smartpoint.Enterprise.Model;
    using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
    using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
    using Fenvato.SmartpointPro.Business.Interfaces;
    using Fenvato.SmartpointPro.Framework.Interfaces;

    using controlHelper = Helpers.ControlHelper;
    using ControlViewModelBase = ViewModels.Control.ControlViewModelBase;

    internal class WebServiceCallSubmitAction : SubmitAction
    {
        private readonly AccountActivityAction action;

        /// <summary>
        /// This is the context supplied at construction; list-control lookups use it even when a
        /// call runs under a different per-item context.
        /// </summary>
        private readonly object context;

        private readonly ViewModels.Form.DynamicFormViewModel dynamicFormViewModel;

        private readonly IHostEntrySession hostEntrySession;

        private readonly ISmartpointCoreService smartpointCoreService;

        private readonly IWebServiceService webServiceService;

        private readonly IFormVariablesManager formVariablesManager;

        private readonly IEntityVariablesResolver entityVariablesResolver;

        public WebServiceCallSubmitAction(
            IHostEntrySession hostEntrySession, 
            IWebServiceService webServiceService, 
            ISmartpointCoreService smartpointCoreService, 
            IFormVariablesManager formVariablesManager, 
            IEntityVariablesResolver entityVariablesResolver, 
            AccountActivityAction action, 
            object context, 
            ViewModels.Form.DynamicFormViewModel dynamicFormViewModel)
        {
            this.hostEntrySession = hostEntrySession;
            this.action = action;
            this.context = context;
            this.dynamicFormViewModel = dynamicFormViewModel;
            this.formVariablesManager = formVariablesManager;
            this.smartpointCoreService = smartpointCoreService;
            this.webServiceService = webServiceService;
            this.entityVariablesResolver = entityVariablesResolver;
        }

        /// <summary>
        /// The result is true and Finished whenever no exception escapes, whatever data the service
        /// returned. The host entry session is started here but not ended.
        /// </summary>
        protected override SubmitActionResult ExecuteCustomTask()
        {
            this.hostEntrySession.Start();
            this.CallActionWebService(this.dynamicFormViewModel, this.action, this.context);

            var result = new SubmitActionResult { Result = true, Status = ExecutionState.Finished };
            this.Status = result.Status;
            return result;
        }

        private void CallActionWebService(ViewModels.Form.DynamicFormViewModel viewModel, AccountActivityAction accountActivityAction, object currentContext)
        {
            // Without a context, the parameters are searched for one whose value resolves to a set
            // of contexts to iterate over.
            if (currentContext == null)
            {
                // Parameters with a null value are skipped, and the first non-null resolved
                // context in parameter order wins.
                var route = accountActivityAction.ExternalConnection
                                                 .ExternalConnectionParameter.Where(p => p.ParameterValue != null)
                                                 .Select(p => this.formVariablesManager.GetTextContext(p.ParameterValue, viewModel))
                                                 .FirstOrDefault(c => c != null);

                if (route != null)
                {
                    // An existing array is reused, and any other sequence is materialized once so
                    // that Any and the loop do not enumerate it twice. For example, a route of
                    // three items leads to three service calls, each with one item as its context.
                    var contexts = route as object[] ?? route.ToArray();
                    if (contexts.Any())
                    {
// ReSharper disable once ForCanBeConvertedToForeach
                        for (int i = 0; i < contexts.Length; i++)
                        {
                            this.CallActionWebServiceByContext(viewModel, accountActivityAction, contexts[i]);
                        }
                    }
                    else
                    {
                        // An empty context set still leads to one call with a null context, so the
                        // service is always called at least once.
                        this.CallActionWebServiceByContext(viewModel, accountActivityAction, null);
                    }
                }
                else
                {
                    this.CallActionWebServiceByContext(viewModel, accountActivityAction, null);
                }
            }
            else
            {
                this.CallActionWebServiceByContext(viewModel, accountActivityAction, currentContext);
            }
        }

        private void CallActionWebServiceByContext(ViewModels.Form.DynamicFormViewModel viewModel, AccountActivityAction accountActivityAction, object currentContext)
        {
            // Parameters are keyed by their configured value text, and grouping keeps only the
            // first parameter for each value, so ToDictionary never sees a duplicate key. For
            // example, two inputs both set to "[PNR]" produce one entry. Empty values are dropped,
            // and each value is upper-cased before its context variables are replaced.
            var parameters = accountActivityAction.ExternalConnection
                                                  .ExternalConnectionParameter.Where(p => !string.IsNullOrEmpty(p.ParameterValue))
                                                  .GroupBy(p => p.ParameterValue)
                                                  .Select(g => g.First()).ToDictionary(
                                                      e => e.ParameterValue,
                                                      parameter => this.formVariablesManager.ReplaceContextVariables(parameter.ParameterValue.ToUpper(), viewModel, currentContext));
            // The second pass resolves form variables and the third resolves entity variables,
            // each working on the output of the pass before it.
            parameters = parameters.ToDictionary(
                x => x.Key,
                y => this.formVariablesManager.ResolveFormVariables(y.Value, viewModel, currentContext));
            parameters = parameters.ToDictionary(
                x => x.Key,
                y => this.entityVariablesResolver.ResolveContextualVariables(y.Value, currentContext));
            var externalConnection = accountActivityAction.ExternalConnection;
            if (externalConnection == null)
            {
                return;
            }

            // The service receives the resolved dictionary, keyed by each parameter's original
            // value text.
            var dt = this.webServiceService.GetWebServiceData(externalConnection, parameters);
            // An empty or null table changes nothing on the form.
            if (dt != null && dt.Rows.Count > 0)
            {
                var row = dt.Rows[0];

                // Output parameters are found by a case-insensitive match of their type against
                // "Output".
                var outputAttributes = accountActivityAction.ExternalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase)).ToList();
                // List mode applies only when IsList is true and a target control is configured.
                if (accountActivityAction.ExternalConnection.IsList == true && accountActivityAction.ExternalConnection.Control != null)
                {
                    // Single throws unless exactly one output parameter is named Code, and the
                    // same holds for Description. The values of those two parameters name the
                    // columns to read.
                    var valueOutputParam = accountActivityAction.ExternalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase)).Single(c => c.ParameterName.Equals("Code", StringComparison.InvariantCultureIgnoreCase));
                    var descOutputParam = accountActivityAction.ExternalConnection.ExternalConnectionParameter.Where(p => p.ParameterType.Equals("Output", StringComparison.InvariantCultureIgnoreCase)).Single(c => c.ParameterName.Equals("Description", StringComparison.InvariantCultureIgnoreCase));

                    // If either column is missing from the table, the list refresh is skipped.
                    if (dt.Columns.Contains(valueOutputParam.ParameterValue) && dt.Columns.Contains(descOutputParam.ParameterValue))
                    {
                        // The target must implement IWebServiceListModeControl; otherwise nothing
                        // is updated.
                        var control = this.formVariablesManager.GetViewModelByUniqueName(this.dynamicFormViewModel, accountActivityAction.ExternalConnection.Control.UniqueName, this.context) as IWebServiceListModeControl;
                        if (control != null)
                        {
                            var items = new List<ViewModels.Group.ComboboxItem<string>>();
                            // When this flag is true, a blank first entry is added that uses the
                            // resource text.
                            if (accountActivityAction.ExternalConnection.IsDefaultValueListInPlugin != null && accountActivityAction.ExternalConnection.IsDefaultValueListInPlugin.Value)
                            {
                                items.Add(new ViewModels.Group.ComboboxItem<string>(string.Empty, Resources.EmptyDropdownItemText));
                            }

                            // Every row becomes one item, and only the description is upper-cased.
                            // For example, a row with Code "A1" and Description "Aisle" becomes
                            // ("A1", "AISLE").
                            items.AddRange(dt.Rows.Cast<DataRow>().Select(dataRow => new ViewModels.Group.ComboboxItem<string>(dataRow[valueOutputParam.ParameterValue].ToString(), dataRow[descOutputParam.ParameterValue].ToString().ToUpper())));
                            if (items.Any())
                            {
                                control.Update(items);
                            }
                        }
                    }
                }

                // Columns are matched case-insensitively to output parameter names;
                // SingleOrDefault throws if two output parameters share a name.
                foreach (DataColumn column in dt.Columns)
                {
                    var parameter = outputAttributes.SingleOrDefault(
                        p => p.ParameterName.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                    if (parameter != null)
                    {
                        // Only the first row supplies these values, even when the table holds
                        // several rows.
                        var value = row[column.ColumnName].ToString();
                        // The brackets are stripped to get the control's unique name, so "[SEAT]"
                        // becomes "SEAT".
                        var variableName = parameter.ParameterValue.Replace("[", string.Empty).Replace("]", string.Empty);
                        var controlViewModelBase = this.formVariablesManager.GetViewModelByUniqueName(viewModel, variableName);
                        if (controlViewModelBase != null)
                        {
                            // A DBNull cell turns into an empty string here, and a name that
                            // matches no control is simply skipped.
                            controlViewModelBase.Value = value;
                        }
                    }
                }
            }
        }
    }
}
