/*
 * Resolves placeholders in command and condition text in a fixed order: the submit-button label,
 * then general variables, then form variables without context. When a context is given, its
 * context variables are substituted, form variables are resolved again with that context, and
 * entity variables are resolved for it last.
 */
#region using

#region Using

using System.Linq;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

#endregion

#endregion

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    internal class TextResolver : ITextResolver
    {
        private readonly IEntityVariablesResolver entityVariablesResolver;
        private readonly IFormVariablesManager formVariablesManager;
        private readonly IGeneralVariableResolverService generalVariableResolverService;

        public TextResolver(IGeneralVariableResolverService generalVariableResolverService, IEntityVariablesResolver entityVariablesResolver, IFormVariablesManager formVariablesManager)
        {
            this.generalVariableResolverService = generalVariableResolverService;
            this.entityVariablesResolver = entityVariablesResolver;
            this.formVariablesManager = formVariablesManager;
        }

        public string Resolve(string text, object cntxt, DynamicFormViewModel dynamicFormViewModel, string emptyFieldAction = null, bool scapeConditionOperators = false)
        {
            // Reads the first button's name, which ChangeButtonLabelSubmitAction may have changed;
            // a form with no buttons makes First throw InvalidOperationException.
            var resolvedCommand = text.Replace("%SUBMIT.LABEL%", dynamicFormViewModel.Buttons.First().Name);
            resolvedCommand = this.generalVariableResolverService.ResolveText(resolvedCommand, null);
            //First step
            resolvedCommand = this.formVariablesManager.ResolveFormVariables(resolvedCommand, dynamicFormViewModel, null, emptyFieldAction, false, scapeConditionOperators, false);

            // Without a context the remaining steps are skipped, and the text is returned after
            // the first form pass.
            if (cntxt == null)
            {
                return resolvedCommand;
            }
            //Second step
            resolvedCommand = this.formVariablesManager.ReplaceContextVariables(resolvedCommand, dynamicFormViewModel, cntxt);
            //Third step
            resolvedCommand = this.formVariablesManager.ResolveFormVariables(resolvedCommand, dynamicFormViewModel, cntxt, emptyFieldAction, false, scapeConditionOperators, false);
            //Fourth step
            resolvedCommand = this.entityVariablesResolver.ResolveContextualVariables(resolvedCommand, cntxt);

            return resolvedCommand;
        }
    }
}
