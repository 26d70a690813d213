/*
 * Plugin entry point that connects the documentation services to the shopping menu. The
 * constructor registers three concrete types with the container builder. Execute subscribes to the
 * plugins-loaded event. That event handler initializes the container if needed, resolves the
 * services and creates the document manager, which then waits for the host's ready event.
 */
using System;
using Autofac;
using Fenvato.DocumentationLibrary;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Container;

namespace Fenvato.Smartpoint.Plugins.FocalpointShoppingDocumentOptions
{
    [SmartPointPlugin(Developer = "Alex Sample",
                      Company = "Fenvato, Inc",
                      Description = "Adds fares information into the PNR",
                      Version = "1.0",
                      Build = "1")]
    public class Plugin : HostPlugin
    {
        /// <summary>
        /// Keeps a reference to the manager created once plugins are loaded.
        /// </summary>
        private FsDocumentManager fsDocumentManager;

        public Plugin()
        {
            RegisterTypes();
        }

        public override void Execute()
        {
            CoreHelper.Instance.OnPluginsLoaded += OnPluginsLoaded;
        }

        private void RegisterTypes()
        {
            PnrAssistContainer.Builder.RegisterType<PnrAssistDocumentationProvider>();
            PnrAssistContainer.Builder.RegisterType<PNRAssistDocumentationFacade>();
            PnrAssistContainer.Builder.RegisterType<EntriesManager>();
        }

        private void OnPluginsLoaded(object sender, CoreHelperEventArgs e)
        {
            // Initializes the container only if it is not already initialized.
            if (!PnrAssistContainer.IsInitialized)
            {
                PnrAssistContainer.Initialize();
            }
            // These are resolved by concrete type, matching how they are registered in
            // RegisterTypes.
            var entriesProvider = PnrAssistContainer.Instance.Resolve<PnrAssistDocumentationProvider>();
            var documentationFacade = PnrAssistContainer.Instance.Resolve<PNRAssistDocumentationFacade>();
            var pnrAssistCoreService = PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>();

            fsDocumentManager = new FsDocumentManager(documentationFacade, entriesProvider, pnrAssistCoreService);
        }
    }
}
