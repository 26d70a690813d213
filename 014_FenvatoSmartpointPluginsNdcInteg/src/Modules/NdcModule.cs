/*
 * Autofac module that wires the NDC plugin: Load registers services, then views, then view models
 * on one builder. Helper wrappers come from a HybridPluginFactory built while the module loads and
 * are registered as shared instances. Most other classes are registered as types that Autofac
 * builds anew on each resolve. A few services are keyed or single-instance, which callers must
 * respect when resolving.
 */
using Autofac;
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using Fenvato.Smartpoint.HybridCommonModule.Implementations;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Modules
{
    public class NdcModule : Module
    {
        /// <summary>
        /// Load
        /// </summary>
        /// <param name="builder">ctr</param>
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            this.RegisterServices(builder);
            this.RegisterViews(builder);
            this.RegisterViewModels(builder);
        }

        /// <summary>
        /// Register services
        /// </summary>
        /// <param name="builder">ctr</param>
        private void RegisterServices(ContainerBuilder builder)
        {
            // The factory is created with BrowserTitle mode and the browser id from the plugin's
            // default settings; the wrappers below all come from this one factory.
            IHybridPluginFactory hybridPluginFactory = HybridPluginFactory.Create(BrowserTitleMode.BrowserTitle, Properties.Settings.Default.BrowserId);

            // Create the wrappers which point to the actual STK Helper Classes
            IBrowserHelperWrapper browserHelperWrapper = hybridPluginFactory.BrowserHelperWrapper();
            IPnrHelperWrapper pnrHelperWrapper = hybridPluginFactory.PnrHelperWrapper();
            IUIHelperWrapper uiHelper = hybridPluginFactory.UIHelperWrapper();
            // The session token wrapper gets its own CachedEmailRetriever, separate from the
            // IEmailRetriever registered below; both use the same storage key, so an email fetched
            // through either is reused by the other.
            SessionTokenWrapper sessionTokenWrapper = new SessionTokenWrapper(new CachedEmailRetriever(new EmailRetriever(uiHelper)), new ByPassLoginSessionTokenRetriever(uiHelper));
            // The factory's PNR wrapper is passed both directly and into the
            // ConversionHelperWrapper, so this PluginHelperWrapper works on one PNR wrapper
            // object.
            PluginHelperWrapper pluginHelperWrapper = new PluginHelperWrapper(new InfoHelperWrapper(), pnrHelperWrapper, new ConversionHelperWrapper(pnrHelperWrapper), browserHelperWrapper, sessionTokenWrapper);
            IEnvHelperWrapper envHelperWrapper = hybridPluginFactory.EnvHelperWrapper();

            // Register the wrappers so that the wrappers will return the above-created instances of servicesAPI and Helper Classes
            builder.RegisterInstance(uiHelper).As<IUIHelperWrapper>();
            // Registered only under the key "BrowserHelper"; resolving IBrowserHelperWrapper
            // without that key finds no registration.
            builder.RegisterInstance(browserHelperWrapper).Keyed<IBrowserHelperWrapper>("BrowserHelper");
            builder.RegisterInstance(pluginHelperWrapper).As<IPluginHelperWrapper>();
            // These are registered as types, so each resolve builds a new object; a resolved
            // IPnrHelperWrapper is not the factory instance held by pluginHelperWrapper.
            builder.RegisterType<PnrHelperWrapper>().As<IPnrHelperWrapper>();
            builder.RegisterType<InfoHelperWrapper>().As<IInfoHelperWrapper>();
            builder.RegisterInstance(envHelperWrapper).As<IEnvHelperWrapper>();
            builder.RegisterType<WebRequestWrapper>().As<IWebRequestWrapper>();
            builder.RegisterType<ReferenceDataHelperWrapper>().As<IReferenceDataHelperWrapper>();
            builder.RegisterType<ConversionHelperWrapper>().As<IConversionHelperWrapper>();
            builder.RegisterType<NdcHelper>();
            builder.RegisterType<ButtonController>();
            builder.RegisterType<GbfButtonController>();
            builder.RegisterType<JsCallBack>();
            builder.RegisterType<NdcSegmentHelper>();
            // SingleInstance gives every consumer of IEmailRetriever the same
            // CachedEmailRetriever, created on first resolve around the uiHelper captured here.
            builder.Register(c => new CachedEmailRetriever(new EmailRetriever(uiHelper))).As<IEmailRetriever>().SingleInstance();
            builder.RegisterType<TasEnvironmentRetriever>().As<ITasEnvironmentRetriever>();
            // Single instance, so one FeatureCacheProvider is shared across the container while
            // FeatureChecker is built new on each resolve.
            builder.RegisterType<FeatureCacheProvider>().As<IFeatureCacheProvider>().SingleInstance();
            builder.RegisterType<FeatureChecker>().As<IFeatureChecker>();
            builder.RegisterType<SmartpointCloudFacade>().As<ISmartpointCloudFacade>();
            // Keyed by a bool: resolving INdcMenuStrategy with key true gives FlexNdcMenuStrategy,
            // with false ClassicNdcMenuStrategy; neither is available without a key.
            builder.RegisterType<FlexNdcMenuStrategy>().Keyed<INdcMenuStrategy>(true);
            builder.RegisterType<ClassicNdcMenuStrategy>().Keyed<INdcMenuStrategy>(false);
        }

        /// <summary>
        /// Register views
        /// </summary>
        /// <param name="builder">ctr</param>
        private void RegisterViews(ContainerBuilder builder)
        {
            // Views and view models are registered as their concrete types only, so they are
            // resolved by class, each time as a new instance.
            builder.RegisterType<NdcCommandToolbarButton>();
            builder.RegisterType<NdcSmartTileViewButton>();
            builder.RegisterType<NdcToolbarButton>();
            builder.RegisterType<GbfToolbarButton>();
        }

        /// <summary>
        /// Register viewmodels
        /// </summary>
        /// <param name="builder">ctr</param>
        private void RegisterViewModels(ContainerBuilder builder)
        {
            builder.RegisterType<ViewModels.NdcCommandToolbarButtonViewModel>();
            builder.RegisterType<ViewModels.NdcSmartTileViewButtonViewModel>();
            builder.RegisterType<ViewModels.NdcToolbarButtonViewModel>();
            builder.RegisterType<ViewModels.GbfToolbarButtonViewModel>();
        }
    }
}
