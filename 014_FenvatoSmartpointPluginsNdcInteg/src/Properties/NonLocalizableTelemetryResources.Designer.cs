using System.Globalization;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NonLocalizableTelemetryResources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal NonLocalizableTelemetryResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties.NonLocalizableTelemetryRes" +
                            "ources", typeof(NonLocalizableTelemetryResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }


        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string NdcAdTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcAdTelemetry", resourceCulture);
            }
        }

        internal static string NdcBGRefreshTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcBGRefreshTelemetry", resourceCulture);
            }
        }

        internal static string NdcBrowserConnectivityIssueTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcBrowserConnectivityIssueTelemetry", resourceCulture);
            }
        }

        internal static string NdcButtonOnFareQuote
        {
            get
            {
                return ResourceManager.GetString("NdcButtonOnFareQuote", resourceCulture);
            }
        }

        internal static string NdcButtonOnFareShop
        {
            get
            {
                return ResourceManager.GetString("NdcButtonOnFareShop", resourceCulture);
            }
        }

        internal static string NdcCloseRefreshTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcCloseRefreshTelemetry", resourceCulture);
            }
        }

        internal static string NdcFlightSearchTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcFlightSearchTelemetry", resourceCulture);
            }
        }

        internal static string NdcPnrTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcPnrTelemetry", resourceCulture);
            }
        }

        internal static string NdcPricingWithMixedSegmentsTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcPricingWithMixedSegmentsTelemetry", resourceCulture);
            }
        }

        internal static string NdcTelemetryCategory
        {
            get
            {
                return ResourceManager.GetString("NdcTelemetryCategory", resourceCulture);
            }
        }

        internal static string NdcTicketingWithMixedSegmentsTelemetry
        {
            get
            {
                return ResourceManager.GetString("NdcTicketingWithMixedSegmentsTelemetry", resourceCulture);
            }
        }

        internal static string NdcUserNotSignedOn
        {
            get
            {
                return ResourceManager.GetString("NdcUserNotSignedOn", resourceCulture);
            }
        }

        internal static string NdcUserNotSignedOnTelemetryCategory
        {
            get
            {
                return ResourceManager.GetString("NdcUserNotSignedOnTelemetryCategory", resourceCulture);
            }
        }
    }
}
