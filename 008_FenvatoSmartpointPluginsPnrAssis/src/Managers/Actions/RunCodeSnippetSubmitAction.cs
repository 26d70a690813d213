/*
 * Runs the code snippet attached to an action and hands back its value. When the action is built
 * with a form view model, the snippet text is first resolved through the text resolver against the
 * context and that form. The shorter constructor leaves the view model null, so the snippet runs
 * exactly as stored. The result always reports success and carries whatever
 * CodeExecutionHelper.Execute returns in ReturnValue.
 */
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class RunCodeSnippetSubmitAction : SubmitAction
    {
        private readonly AccountActivityAction action;
        private readonly object context;
        private readonly DynamicFormViewModel dynamicFormViewModel;
        private readonly ITextResolver textResolver;

        public RunCodeSnippetSubmitAction(ITextResolver textResolver, AccountActivityAction action, object context, DynamicFormViewModel dynamicFormViewModel)
        {
            this.textResolver = textResolver;
            this.action = action;
            this.context = context;
            this.dynamicFormViewModel = dynamicFormViewModel;
        }

        /// <summary>
        /// Leaves dynamicFormViewModel null, which makes ExecuteCustomTask skip text resolution.
        /// </summary>
        public RunCodeSnippetSubmitAction(ITextResolver textResolver, AccountActivityAction action, object context)
        {
            this.textResolver = textResolver;
            this.action = action;
            this.context = context;
        }

        protected override SubmitActionResult ExecuteCustomTask()
        {
            string codetoRun;
            if (dynamicFormViewModel != null)
            {
                codetoRun = textResolver.Resolve(action.CodeSnippet.Snippet, context, dynamicFormViewModel, null, false);
            }
            else
            {
                codetoRun = action.CodeSnippet.Snippet;
            }
            
            object returnValue = CodeExecutionHelper.Execute(codetoRun, null);
            SubmitActionResult result = new SubmitActionResult
            {
                Result = true,
                Status = ExecutionState.Finished,
                ReturnValue = returnValue
            };

            // Finished status keeps RunActions from picking this action again.
            this.Status = result.Status;
            return result;
        }
    }
}
