/*
 * Registers the PnrAssist component types with the shared container builder when the plugin is
 * constructed, and resolves the services it uses only after the host reports that all plugins are
 * loaded. The order matters: registrations are added in the constructor, ahead of the
 * PnrAssistContainer.Initialize call in the plugins-loaded handler, and that handler is subscribed
 * by Execute. The handler then builds the status manager's minimise command and enables it on the
 * PnrAssist menu. The host can also send SHOWPARCREATION, which checks its parameter dictionary
 * and hands the activity to the resolved IActivityManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Core.Interfaces.Services;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Managers;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Framework;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation
{
    [SmartPointPlugin(Developer = "Alex Morgan",
        Id = "{75B51E80-5EF8-4E37-A6A9-8DB749F7824B}",
        Company = "Example Systems",
        Description = "Pnr Creation",
        Version = "1.1",
        Organisation = "{0613EB37-52BB-4B9E-9F8A-1447CA70634D}",
        Build = "1")]
    public class Plugin : HostPlugin
    {
        /// <summary>
        /// These stay null until OnPluginsLoaded runs, so RemoveNotConfiguredButtons fails if it is
        /// called before that event.
        /// </summary>
        private PnrAssistStatusManager pnrAssistStatusManager;
        private ISmartpointCoreService smartpointCoreService;
        private ITenantService tenantService;
        private IPnrAssistCoreService pnrAssistCoreService;

        /// <summary>
        /// Registering in the constructor puts every type in the builder before Execute or any
        /// event can trigger a resolve.
        /// </summary>
        public Plugin()
        {
            this.RegisterTypes();
        }

        /// <summary>
        /// Only subscribes here, so resolution waits until every plugin is loaded; each call to
        /// Execute adds another handler.
        /// </summary>
        public override void Execute()
        {
            CoreHelper.Instance.OnPluginsLoaded += this.OnPluginsLoaded;
        }

        /// <summary>
        /// Host command handler that needs FORM (AccountActivity), PNRCREATION (bool), PARENTBAR
        /// and PARENTBARPCC (strings), and always returns null.
        /// </summary>
        [PluginInvokedMethod(Command = "SHOWPARCREATION")]
        public Dictionary<string, object> ShowParCreation(Fenvato.Smartpoint.Common.IPlugin pluginSender, System.Collections.Generic.Dictionary<string, object> parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter", "Invoked method without parameters");
            }

            // Each key is checked for presence and type before the casts below, so bad input gives
            // ArgumentException; for example, PNRCREATION passed as the string "true" fails here.
            if (!parameter.ContainsKey("FORM") || !(parameter["FORM"] is AccountActivity)
                || !parameter.ContainsKey("PNRCREATION") || !(parameter["PNRCREATION"] is bool)
                || !parameter.ContainsKey("PARENTBAR") || !(parameter["PARENTBAR"] is string)
                || !parameter.ContainsKey("PARENTBARPCC") || !(parameter["PARENTBARPCC"] is string))
            {
                throw new ArgumentException("SHOWPARCREATION wrong arguments.");
            }

            var accountActivity = parameter["FORM"] as AccountActivity;
            var pnrCreation = parameter["PNRCREATION"] is bool && (bool)parameter["PNRCREATION"];
            var parentBarCode = (string)parameter["PARENTBAR"];
            var parentBarCodePcc = (string)parameter["PARENTBARPCC"];

            // IActivityManager is registered SingleInstance, so every call reaches the same
            // ActivityManager.
            PnrAssistContainer.Instance.Resolve<IActivityManager>().ShowParCreation(accountActivity, parentBarCode, parentBarCodePcc, pnrCreation);
            return null;
        }

        private void OnPluginsLoaded(object sender, CoreHelperEventArgs coreHelperEventArgs)
        {
            // The guard means that if the event is raised again, the container is not initialised
            // a second time.
            if (!PnrAssistContainer.IsInitialized)
            {
                PnrAssistContainer.Initialize();
            }
            // These results are discarded, so the calls only force construction now; the singleton
            // IActivityManager is the instance reused later, while each DynamicFormsCore resolve
            // makes a new object.
            PnrAssistContainer.Instance.Resolve<DynamicFormsCore>();
            PnrAssistContainer.Instance.Resolve<IActivityManager>();

            this.smartpointCoreService = PnrAssistContainer.Instance.Resolve<ISmartpointCoreService>();
            this.tenantService = PnrAssistContainer.Instance.Resolve<ITenantService>();
            this.pnrAssistStatusManager = PnrAssistContainer.Instance.Resolve<PnrAssistStatusManager>();
            this.pnrAssistCoreService = PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>();

            PnrAssistContainer.Instance.Resolve<IUIAuthorizationService>();
            // This depends on smartpointCoreService, which is resolved above.
            this.pnrAssistStatusManager.SetUpMinimizingCommand(this.smartpointCoreService.CurrentSmartpointWindow);
            this.pnrAssistStatusManager.Enable(smartpointCoreService.PnrAssistMenu);
        }

        private void RegisterTypes()
        {
            PnrAssistContainer.Builder.RegisterType<ValidationManager>().As<IValidationManager>().SingleInstance();
            PnrAssistContainer.Builder.RegisterType<AutoPopupulateManager>().As<IAutoPopupulateManager>().SingleInstance();
            PnrAssistContainer.Builder.RegisterType<FormActionManager>().As<IFormActionManager>().SingleInstance();
            PnrAssistContainer.Builder.RegisterType<ActivityManager>().As<IActivityManager>().SingleInstance();
            PnrAssistContainer.Builder.RegisterType<ClientFileManager>().As<IClientFileManager>().SingleInstance();
            PnrAssistContainer.Builder.RegisterType<QualityCheckManager>().As<IQualityCheckManager>().SingleInstance();
            PnrAssistContainer.Builder.RegisterType<FormVariablesManager>().As<IFormVariablesManager>().SingleInstance();
            // Property autowiring with AllowCircularDependencies lets this service and its
            // dependencies refer to each other through properties that are set after construction.
            PnrAssistContainer.Builder.RegisterType<PnrAssistCoreService>().As<IPnrAssistCoreService>().SingleInstance().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            // It is registered only as its concrete class, so it must be resolved by that type, as
            // in OnPluginsLoaded.
            PnrAssistContainer.Builder.RegisterType<PnrAssistStatusManager>().SingleInstance();
            // Without SingleInstance, every resolve returns a fresh DynamicFormsCore.
            PnrAssistContainer.Builder.RegisterType< DynamicFormsCore>();
        }

        /// <summary>
        /// Removes every TType button from whichever toolbar the layout uses: LeftToolbar in the
        /// multi-window layout, PnrCustomToolbar otherwise.
        /// </summary>
        private void RemoveNotConfiguredButtons<TType>(ISmartTerminalWindow window) where TType : SmartPnrCustomToolbarButton
        {
            if (this.smartpointCoreService.IsMultiWindowLayout)
            {
                // The matches are copied into a list first, because removing items while
                // enumerating the toolbar's own OfType view would change the collection during the
                // loop.
                foreach (var item in new List<TType>(window.LeftToolbar.OfType<TType>()))
                {
                    window.LeftToolbar.Remove(item);
                }
            }
            else
            {
                foreach (var item in new List<TType>(window.PnrCustomToolbar.OfType<TType>()))
                {
                        window.PnrCustomToolbar.Remove(item);
                }
            }
        }
    }
}
