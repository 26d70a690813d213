/*
 * Keeps a target control view model's Value up to date in one of two ways. The first copies it
 * from another control. The second recalculates it from the formula in the target's
 * AutoCalculateFrom. For a formula, the binder listens to each view model that the formula text
 * names. When any of them raises a Value or Description change, the formula is padded,
 * variable-resolved, evaluated and written back.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls
{
    using System;

    public class Binder
    {
        private const string ValuePropertyName = "Value";
        private const string DescriptionPropertyName = "Description";

        /// <summary>
        /// Matches a plus or minus that lacks whitespace on either side, so the replacement pads
        /// it: "A-1" becomes "A - 1", while "A + 1" is left alone.
        /// </summary>
        private static readonly Regex nonSpacedFormula =
            new Regex(@"((?<!\s)(?<OPERATOR>\+|-))|((?<OPERATOR>\+|-)(?!\s))",
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private readonly DynamicFormViewModel dynamicForm;
        private readonly ControlViewModelBase target;
        private readonly IExpressionEvaluatorService expressionEvaluatorService;
        private readonly IGeneralVariableResolverService generalVariableResolverService;
        private readonly IFormVariablesManager formVariablesManager;

        /// <summary>
        /// Copies source.Value into target now and on every later change. bindDescription only
        /// picks which property-change name triggers the copy; in both cases Value is what gets
        /// copied.
        /// </summary>
        public Binder(ControlViewModelBase source, ControlViewModelBase target, bool bindDescription = false)
        {
            source.PropertyChanged += (sender, args) =>
            {
                var propertyName = bindDescription ? DescriptionPropertyName : ValuePropertyName;
                if (!args.PropertyName.Equals(propertyName))
                {
                    return;
                }

                target.Value = source.Value;
            };
            target.Value = source.Value;
        }

        /// <summary>
        /// The fields must be assigned before the subscriptions and the first UpdateFormula call,
        /// because both use them. The target gets a computed value right away, without waiting for
        /// a change.
        /// </summary>
        public Binder(ControlViewModelBase target, DynamicFormViewModel dynamicFormDynamicForm, IExpressionEvaluatorService expressionEvaluatorService,
            IGeneralVariableResolverService generalVariableResolverService, IFormVariablesManager formVariablesManager)
        {
            dynamicForm = dynamicFormDynamicForm;
            this.target = target;
            this.expressionEvaluatorService = expressionEvaluatorService;
            this.generalVariableResolverService = generalVariableResolverService;
            this.formVariablesManager = formVariablesManager;

            foreach (var viewModel in formVariablesManager.GetViewModelsFromText(target.control.AutoCalculateFrom, dynamicFormDynamicForm, null))
            {
                viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }

            UpdateFormula();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Either the Value or the Description of a referenced control can appear in the
            // formula, so a change to either one recalculates it.
            if (args.PropertyName.Equals(ValuePropertyName) || args.PropertyName.Equals(DescriptionPropertyName))
            {
                UpdateFormula();
            }
        }

        /// <summary>
        /// A null formula leaves the target untouched. Otherwise the operators are spaced out first
        /// so the variable resolver and the evaluator see separate tokens. Then form variables are
        /// resolved, followed by general variables with dates escaped. When arithmetic evaluation
        /// throws FormatException, the resolved text itself becomes the value. For example, text
        /// with no numeric meaning passes through unchanged.
        /// </summary>
        private void UpdateFormula()
        {
            var formula = target.control.AutoCalculateFrom;
            if (formula == null)
            {
                return;
            }

            formula = nonSpacedFormula.Replace(formula, match => " " + match.Value + " ");
            var result = formVariablesManager.ResolveFormVariables(formula, dynamicForm, null, null, false, false, true);
            result = generalVariableResolverService.ResolveTextWithEscapedDates(result, null);

            try
            {
                result = expressionEvaluatorService.EvaluateArithmeticalExpression(result);
            }
            catch (FormatException)
            {
            }

            // The escaped-dash marker is turned back into "-" only after evaluation has run.
            // Dashes coming from dates therefore reach the target as plain dashes.
            result = result.Replace(generalVariableResolverService.EscapingDashDateText, "-");
            target.Value = result;
        }
    }
}
