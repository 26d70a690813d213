using System.Linq;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Properties;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels
{
    /// <summary>
    /// Component Line Rules View Model
    /// </summary>
    public class RulesComponentLineViewModel : SimpleViewModelBase
    {
        #region Private members

        private RelayCommand showRulesCommand;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RulesComponentLineViewModel" /> class.
        /// </summary>
        public RulesComponentLineViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RulesComponentLineViewModel" /> class.
        /// </summary>
        /// <param name="rules">The rules.</param>
        public RulesComponentLineViewModel(RulesModel rules)
        {
            Rules = rules;
        }

        /// <summary>
        /// Gets or sets the rules.
        /// </summary>
        /// <value>
        /// The rules.
        /// </value>
        public RulesModel Rules { get; set; }

        /// <summary>
        /// Gets the show rules command.
        /// </summary>
        /// <value>
        /// The show rules command.
        /// </value>
        public RelayCommand ShowRulesCommand
        {
            get
            {
                return showRulesCommand ?? (showRulesCommand = new RelayCommand(x => ShowRules()));
            }
        }

        /// <summary>
        /// Shows the rules.
        /// </summary>
        private void ShowRules()
        {
            // Rules are shown only when there is at least one rules line. A null Rules object,
            // from the parameterless constructor, is not handled here.
            if (Rules.RulesText != null && Rules.RulesText.Any())
            {
                // The document carries a link back to the pricing options.
                var flowDoc = UIHelper.Instance.CreateFlowDocumentWithContent(UIHelper.Instance.CurrentTEControl, Rules.RulesText, NonLocalizableResources.BACK_TO_PRICING_OPTIONS_LINK);
                UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, flowDoc);
                // The highlight pattern marks the text after a "N. " prefix on lines numbered 5,
                // 6, 7, 14, 16 or 31.
                SmartpointAttachProperties.SetHighLigthedRegex(UIHelper.Instance.CurrentTEControl.TerminalRTB.Document, "(?<=^(5|6|7|14|16|31){1}\\.\\s).*");
            }
        }
    }
}
