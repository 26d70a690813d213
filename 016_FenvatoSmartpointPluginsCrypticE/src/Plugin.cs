/*
 * Serves as the plugin's entry point. The constructor registers the manager type with the
 * container. Execute then waits for the plugins-loaded event, and only then builds the container
 * if needed and resolves the manager. The manager's constructor hooks the terminal events.
 */
using System;
using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.CrypticEntryBlocker.Helpers;
using Fenvato.SmartpointPro.Container;

namespace Fenvato.Smartpoint.Plugins.CrypticEntryBlocker
{
    [SmartPointPlugin(Developer = "Alex Morgan", Company = "Fenvato", Description = "Blocks the use of a predefined set of cryptic commands", Version = "1.0", Build = "1")]
    public class Plugin : HostPlugin
    {
        private static BlockedEntriesManager blockedEntriesManager;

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
            // Registration happens in the constructor, before OnPluginsLoaded can initialize the
            // container.
            PnrAssistContainer.Builder.RegisterType<BlockedEntriesManager>();
        }

        public void OnPluginsLoaded(object sender, CoreHelperEventArgs coreHelperEventArgs)
        {
            if (!PnrAssistContainer.IsInitialized)
            {
                PnrAssistContainer.Initialize();
            }

            // The resolved manager is stored in a static field so that it stays referenced while
            // its event handlers are in use.
            blockedEntriesManager = PnrAssistContainer.Instance.Resolve<BlockedEntriesManager>();
        }
    }
}
