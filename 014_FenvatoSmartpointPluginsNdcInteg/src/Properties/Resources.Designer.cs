using System.Globalization;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() { }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string HostCommand {
            get {
                return ResourceManager.GetString("HostCommand", resourceCulture);
            }
        }

        internal static string NdcBannerHyperlinkText {
            get {
                return ResourceManager.GetString("NdcBannerHyperlinkText", resourceCulture);
            }
        }

        internal static string NdcBannerMoreText {
            get {
                return ResourceManager.GetString("NdcBannerMoreText", resourceCulture);
            }
        }

        internal static string NdcBannerText {
            get {
                return ResourceManager.GetString("NdcBannerText", resourceCulture);
            }
        }

        internal static string NdcBusyMessage {
            get {
                return ResourceManager.GetString("NdcBusyMessage", resourceCulture);
            }
        }

        internal static string NdcCarBannerHyperLinkText {
            get {
                return ResourceManager.GetString("NdcCarBannerHyperLinkText", resourceCulture);
            }
        }

        internal static string NdcCarBannerText {
            get {
                return ResourceManager.GetString("NdcCarBannerText", resourceCulture);
            }
        }

        internal static string NdcConnectivityError {
            get {
                return ResourceManager.GetString("NdcConnectivityError", resourceCulture);
            }
        }

        internal static string NdcEmulationMessage {
            get {
                return ResourceManager.GetString("NdcEmulationMessage", resourceCulture);
            }
        }

        internal static string NdcHotelBannerHyperLinkText {
            get {
                return ResourceManager.GetString("NdcHotelBannerHyperLinkText", resourceCulture);
            }
        }

        internal static string NdcHotelBannerText {
            get {
                return ResourceManager.GetString("NdcHotelBannerText", resourceCulture);
            }
        }

        internal static string NdcSearchMenuItemApolloText {
            get {
                return ResourceManager.GetString("NdcSearchMenuItemApolloText", resourceCulture);
            }
        }

        internal static string NdcSearchMenuItemGalileoText {
            get {
                return ResourceManager.GetString("NdcSearchMenuItemGalileoText", resourceCulture);
            }
        }

        internal static string NdcSmartpointRestartPrompt {
            get {
                return ResourceManager.GetString("NdcSmartpointRestartPrompt", resourceCulture);
            }
        }

        internal static string NdcUrlErrorMessage {
            get {
                return ResourceManager.GetString("NdcUrlErrorMessage", resourceCulture);
            }
        }

        internal static string SearchMenuCar {
            get {
                return ResourceManager.GetString("SearchMenuCar", resourceCulture);
            }
        }

        internal static string SearchMenuFlightSearch {
            get {
                return ResourceManager.GetString("SearchMenuFlightSearch", resourceCulture);
            }
        }

        internal static string SearchMenuHotels {
            get {
                return ResourceManager.GetString("SearchMenuHotels", resourceCulture);
            }
        }

        internal static string SearchMenuProfiles {
            get {
                return ResourceManager.GetString("SearchMenuProfiles", resourceCulture);
            }
        }

        internal static string SearchMenuTrainline {
            get {
                return ResourceManager.GetString("SearchMenuTrainline", resourceCulture);
            }
        }

        internal static string SearchMenuWhatIsCloud {
            get {
                return ResourceManager.GetString("SearchMenuWhatIsCloud", resourceCulture);
            }
        }

        internal static string SearchSmartPanel {
            get {
                return ResourceManager.GetString("SearchSmartPanel", resourceCulture);
            }
        }
    }
}
