namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UnlocalizableResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UnlocalizableResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties.UnlocalizableResources", typeof(UnlocalizableResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AppPublisher {
            get {
                return ResourceManager.GetString("AppPublisher", resourceCulture);
            }
        }
        
        public static string EnvironmentDevelopment {
            get {
                return ResourceManager.GetString("EnvironmentDevelopment", resourceCulture);
            }
        }
        
        public static string EnvironmentPerformance {
            get {
                return ResourceManager.GetString("EnvironmentPerformance", resourceCulture);
            }
        }
        
        public static string EnvironmentQualityAssurance {
            get {
                return ResourceManager.GetString("EnvironmentQualityAssurance", resourceCulture);
            }
        }
        
        public static string FareQuote {
            get {
                return ResourceManager.GetString("FareQuote", resourceCulture);
            }
        }
        
        public static string FareQuoteFollow {
            get {
                return ResourceManager.GetString("FareQuoteFollow", resourceCulture);
            }
        }
        
        public static string FareShop {
            get {
                return ResourceManager.GetString("FareShop", resourceCulture);
            }
        }
        
        public static string FF_SHOW_GDS_ICON {
            get {
                return ResourceManager.GetString("FF_SHOW_GDS_ICON", resourceCulture);
            }
        }
        
        public static string FF_SHOW_NEW_NDC_ICON {
            get {
                return ResourceManager.GetString("FF_SHOW_NEW_NDC_ICON", resourceCulture);
            }
        }
        
        public static string GbfIconToolTip {
            get {
                return ResourceManager.GetString("GbfIconToolTip", resourceCulture);
            }
        }
        
        public static string isNdcBookingTicketed {
            get {
                return ResourceManager.GetString("isNdcBookingTicketed", resourceCulture);
            }
        }
        
        public static string isTicketed {
            get {
                return ResourceManager.GetString("isTicketed", resourceCulture);
            }
        }
        
        public static string isValidNdcBooking {
            get {
                return ResourceManager.GetString("isValidNdcBooking", resourceCulture);
            }
        }
        
        public static string ItineraryModified {
            get {
                return ResourceManager.GetString("ItineraryModified", resourceCulture);
            }
        }
        
        public static string itineraryModifiedLocation {
            get {
                return ResourceManager.GetString("itineraryModifiedLocation", resourceCulture);
            }
        }
        
        public static string LaunchPluginCommand {
            get {
                return ResourceManager.GetString("LaunchPluginCommand", resourceCulture);
            }
        }
        
        public static string NdcBackwardDone {
            get {
                return ResourceManager.GetString("NdcBackwardDone", resourceCulture);
            }
        }
        
        public static string NdcBannerText {
            get {
                return ResourceManager.GetString("NdcBannerText", resourceCulture);
            }
        }
        
        public static string NdcBrowserControlWidthAdjustment {
            get {
                return ResourceManager.GetString("NdcBrowserControlWidthAdjustment", resourceCulture);
            }
        }
        
        public static string NdcEmulationMessage {
            get {
                return ResourceManager.GetString("NdcEmulationMessage", resourceCulture);
            }
        }
        
        public static string NdcEnvPadding {
            get {
                return ResourceManager.GetString("NdcEnvPadding", resourceCulture);
            }
        }
        
        public static string NdcEnvTooltip {
            get {
                return ResourceManager.GetString("NdcEnvTooltip", resourceCulture);
            }
        }
        
        public static string NdcFSTooltip {
            get {
                return ResourceManager.GetString("NdcFSTooltip", resourceCulture);
            }
        }
        
        public static string NdcInvalidToolTip {
            get {
                return ResourceManager.GetString("NdcInvalidToolTip", resourceCulture);
            }
        }
        
        public static string NdcNoSegmentsTooltip {
            get {
                return ResourceManager.GetString("NdcNoSegmentsTooltip", resourceCulture);
            }
        }
        
        public static string NdcNotSupportedMessage {
            get {
                return ResourceManager.GetString("NdcNotSupportedMessage", resourceCulture);
            }
        }
        
        public static string NdcPricingMessage {
            get {
                return ResourceManager.GetString("NdcPricingMessage", resourceCulture);
            }
        }
        
        public static string NdcScheduleChangeTooltip {
            get {
                return ResourceManager.GetString("NdcScheduleChangeTooltip", resourceCulture);
            }
        }
        
        public static string NdcSegmentRemarkCheck {
            get {
                return ResourceManager.GetString("NdcSegmentRemarkCheck", resourceCulture);
            }
        }
        
        public static string NdcThemeCheck {
            get {
                return ResourceManager.GetString("NdcThemeCheck", resourceCulture);
            }
        }
        
        public static string NdcTicketCancelledRemarkCheck {
            get {
                return ResourceManager.GetString("NdcTicketCancelledRemarkCheck", resourceCulture);
            }
        }
        
        public static string NdcTicketedTooltip {
            get {
                return ResourceManager.GetString("NdcTicketedTooltip", resourceCulture);
            }
        }
        
        public static string NdcTicketingMessage {
            get {
                return ResourceManager.GetString("NdcTicketingMessage", resourceCulture);
            }
        }
        
        public static string NdcTicketNoteCheck {
            get {
                return ResourceManager.GetString("NdcTicketNoteCheck", resourceCulture);
            }
        }
        
        public static string NdcTicketRemarkCheck {
            get {
                return ResourceManager.GetString("NdcTicketRemarkCheck", resourceCulture);
            }
        }
        
        public static string NdcToolTip {
            get {
                return ResourceManager.GetString("NdcToolTip", resourceCulture);
            }
        }
        
        public static string NdcZtokenErrorTransaction {
            get {
                return ResourceManager.GetString("NdcZtokenErrorTransaction", resourceCulture);
            }
        }
        
        public static string NdcZtokenErrorUnexpected {
            get {
                return ResourceManager.GetString("NdcZtokenErrorUnexpected", resourceCulture);
            }
        }
        
        public static string NoNamesResponse {
            get {
                return ResourceManager.GetString("NoNamesResponse", resourceCulture);
            }
        }
        
        public static string SearchMenuSmartpointCloudTitle {
            get {
                return ResourceManager.GetString("SearchMenuSmartpointCloudTitle", resourceCulture);
            }
        }
        
        public static string Ticket {
            get {
                return ResourceManager.GetString("Ticket", resourceCulture);
            }
        }
        
        public static string tktLocation {
            get {
                return ResourceManager.GetString("tktLocation", resourceCulture);
            }
        }
    }
}
