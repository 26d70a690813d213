/*
 * Carries the MarketplaceEnabled user setting of an earlier installation into the
 * MARKETPLACEENABLED installer property. SPPATH names the earlier install folder; the
 * configuration file there is loaded and searched through ConfigurationHelper. The action returns
 * Success on every path.
 */
namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using Microsoft.Deployment.WindowsInstaller;
    using System.Xml.Linq;

    /// <summary>
    /// Set MARKETPLACEENABLED default value for the Installer.
    /// </summary>
    public class SetDefaultMarketplaceEnableAction
    {
        /// <summary>
        /// Sets MARKETPLACEENABLED value to installer based on MarketplaceEnabled setting from previously existing Smartpoint with Marketplace integration.
        /// </summary>
        /// <param name="session">Msi Session.</param>
        /// <returns>ActionResult.Success.</returns>
        [CustomAction]
        public static ActionResult SetMarketplaceEnableProperty(Session session)
        {
            session.Log("Starting SetMarketplaceEnableProperty custom action.");
            ActionResult returnCode = ActionResult.Success;

            string smartpointPreviousInstallationFolder = session["SPPATH"];

            // An empty or unset SPPATH means there is no earlier installation, so nothing is read
            // and the property keeps its current value.
            if (!string.IsNullOrEmpty(smartpointPreviousInstallationFolder))
            {
                session.Log($"Smartpoint previous version installation folder: {smartpointPreviousInstallationFolder}");

                // Get the .config file
                session.Log("Getting configuration file from previously installed Smartpoint folder");
                XDocument smartpointConfigFile = ConfigurationHelper.GetConfigurationFile(
                    smartpointPreviousInstallationFolder,
                    "Fenvato.Smartpoint.config",
                    session);

                session.Log("Getting MarketplaceEnabled setting from previous existing Smartpoint with Marketplace integration version");
                // Null comes back when the file is missing or unreadable, because a null document
                // yields null, or when no setting element with that name exists under
                // userSettings.
                string marketplaceEnabledSetting = ConfigurationHelper.GetSettingValue(
                    smartpointConfigFile,
                    "MarketplaceEnabled",
                    session);

                if (marketplaceEnabledSetting != null)
                {
                    session.Log("MarketplaceEnabled setting exists. Setting flag value back to the installer");
                    // The setting element's text, such as True, replaces the property; otherwise
                    // the installer's existing value stays.
                    session["MARKETPLACEENABLED"] = marketplaceEnabledSetting;
                }
                else
                {
                    session.Log("MarketplaceEnabled setting doesn't exist.");
                }

            }
            else
            {
                session.Log("SetMarketplaceEnableProperty custom action ended as no previous Smartpoint with Marketplace integration has been found.");
            }

            session.Log("Finishing SetMarketplaceEnableProperty custom action.");
            return returnCode;
        }
    }
}
