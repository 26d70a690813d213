namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FenvatoFlightSearch")]
        public string BrowserId {
            get {
                return ((string)(this["BrowserId"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NDC")]
        public string Source {
            get {
                return ((string)(this["Source"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FS")]
        public string RouteOptionShop {
            get {
                return ((string)(this["RouteOptionShop"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*R")]
        public string RouteOptionPnr {
            get {
                return ((string)(this["RouteOptionPnr"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("api/ndcCarriers")]
        [global::System.Configuration.SettingsManageabilityAttribute(global::System.Configuration.SettingsManageability.Roaming)]
        public string NdcCarrierUrlEndpoint {
            get {
                return ((string)(this["NdcCarrierUrlEndpoint"]));
            }
            set {
                this["NdcCarrierUrlEndpoint"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("favicon.ico")]
        public string NdcFaviconSuffix {
            get {
                return ((string)(this["NdcFaviconSuffix"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://support.vendor.example/webhelp/smartpointcloud/Content/Introduction.htm")]
        public string WhatIsSpcUrl {
            get {
                return ((string)(this["WhatIsSpcUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth-dev.vendor.example/featureFlags")]
        public string FeatureFlagApi_dev {
            get {
                return ((string)(this["FeatureFlagApi_dev"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth-dev.vendor.example/featureFlags")]
        public string FeatureFlagApi_qa1 {
            get {
                return ((string)(this["FeatureFlagApi_qa1"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth-dev.vendor.example/featureFlags")]
        public string FeatureFlagApi_qa2 {
            get {
                return ((string)(this["FeatureFlagApi_qa2"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth-perf.vendor.example/featureFlags")]
        public string FeatureFlagApi_perf1 {
            get {
                return ((string)(this["FeatureFlagApi_perf1"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth-perf.vendor.example/featureFlags")]
        public string FeatureFlagApi_perf2 {
            get {
                return ((string)(this["FeatureFlagApi_perf2"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth-pp.vendor.example/featureFlags")]
        public string FeatureFlagApi_preprod {
            get {
                return ((string)(this["FeatureFlagApi_preprod"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(Fenvato.Smartpoint.Common.IndividualConfigFileSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://spdauth.vendor.example/featureFlags")]
        public string FeatureFlagApi_prod {
            get {
                return ((string)(this["FeatureFlagApi_prod"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ad")]
        public string RouteOptionAdRequest {
            get {
                return ((string)(this["RouteOptionAdRequest"]));
            }
            set {
                this["RouteOptionAdRequest"] = value;
            }
        }
    }
}
