/*
 * Restores a saved outbound options FlowDocument to the terminal when the user asks to go back.
 * The document is taken out of general storage once, at construction.
 */
using System.Windows.Documents;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels
{
    public class BackToOutboundOptionsControlViewModel : SimpleViewModelBase
    {
        #region Fields

        private RelayCommand backToOutboundOptionsCommand;
        private readonly FlowDocument outboundOptionsDocument;

        #endregion Fields

        #region Constructors
        public BackToOutboundOptionsControlViewModel()
        {
            // The lookup yields null if nothing is stored under the key or the stored object is
            // not a FlowDocument.
            outboundOptionsDocument = CoreHelper.Instance.GetObjectFromGeneralStorage(NonLocalizableResources.OUTBOUND_OPTIONS_SCREEN) as FlowDocument;
            // Removing the entry right after reading means only the first view model created after
            // it was stored gets the document.
            CoreHelper.Instance.RemoveGeneralStorageFor(NonLocalizableResources.OUTBOUND_OPTIONS_SCREEN);
        }
        #endregion

        #region Properties

        public RelayCommand BackToOutboundOptionsCommand
        {
            get
            {
                return backToOutboundOptionsCommand ?? (backToOutboundOptionsCommand = new RelayCommand(x => BackToOutboundOptions()));
            }
        }

        #endregion Properties

        #region Methods

        private void BackToOutboundOptions()
        {
            // With no document captured, the command silently does nothing.
            if (outboundOptionsDocument != null)
            {
                UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, outboundOptionsDocument, true);
            }
        }

        #endregion Methods
    }
}
