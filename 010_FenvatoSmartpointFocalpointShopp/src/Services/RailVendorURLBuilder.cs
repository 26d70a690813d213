using System;
using System.Configuration;
using Fenvato.Smartpoint.InstallationData.Helpers;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    /// <summary>
    /// Supplements the Supplier Rail services with an URL builder for vendor logos.  

    /// </summary>
    /// <remarks>This class was introduced due to the Supplier RAIL web services not returning the Vendor Logo URL</remarks>
    internal class RailVendorURLBuilder
    {
        private ClientSettingsSection m_environmentSettingsSection;

        private const string RailVendorBigLogo = @"https://go{0}private.railassets.example/Scripts/us/GNG/RailBooking/Logos/LogoRailBig{1}.gif";
        private const string RailVendorLogo = @"https://go{0}private.railassets.example/Scripts/us/GNG/RailBooking/Logos/LogoRail{1}.gif";

        /// <summary>
        /// Gets the big logo URL for the specified rail vendor.
        /// </summary>
        public string GetBigLogoUrl(string railVendorCode)
        {
            return this.GetLogoUrl(railVendorCode, RailVendorBigLogo);
        }

        public string GetSmallLogoUrl(string railVendorCode)
        {
            return this.GetLogoUrl(railVendorCode, RailVendorLogo);
        }

        /// <summary>
        /// A null or blank vendor code gives an empty string, not a URL.
        /// </summary>
        private string GetLogoUrl(string railVendorCode, string urlFormat)
        {
            string url = string.Empty;
            if (!string.IsNullOrWhiteSpace(railVendorCode))
            {
                // The environment name is compared upper-case. Any environment other than
                // pre-production and production, including an unknown one, uses the "qa" host.
                switch (ConfigFilesHelper.GetCurrentEnvironment().ToUpper())
                {
                    case "PRE-PROD":
                        url = string.Format(urlFormat, "preprod", railVendorCode);
                        break;
                    case "PRODUCTION":
                        url = string.Format(urlFormat, string.Empty, railVendorCode);
                        break;
                    default:
                        url = string.Format(urlFormat, "qa", railVendorCode);
                        break;
                }
            }

            return url;
        }
    }
}
