/*
 * Custom action that writes the MarketplaceEnabled flag from CustomActionData into every user's
 * roaming settings and into the default config file in the LOCATION folder. The two writes sit in
 * separate try blocks, so a failure in the first does not skip the second. A failure in either
 * block makes the action return Failure.
 */
using System;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class UpdateMarketplaceEnableAction
    {
        [CustomAction]
        public static ActionResult UpdateMarketplaceFlag(Session session)
        {
            ActionResult actionResult = ActionResult.Success;

            // The null check runs before the first use of session, including the logging calls.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            //roaming
            try
            {
                session.Log(string.Format("Attempt to update roaming settings: {0}", "MarketplaceEnabled"));

                // The flag is read again in each block, so each block stands on its own.
                var isMarketplaceEnabled = GetMarketplaceEnabledFlag(session);
                string usersFolderName = CustomActionHelper.GetUsersFolderPath(session);
                session.Log(string.Format("Users folder name: {0}", usersFolderName));

                var roamingFolders = CustomActionHelper.GetFenvatoRoamingPaths(usersFolderName, session).ToList();
                // The value is bool.ToString(), so it is written as "True" or "False".
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("MarketplaceEnabled", isMarketplaceEnabled.ToString(), roamingFolders, session);
            }
            catch (Exception ex)
            {
                session.Log("Error updating roaming settings. Message: " + ex.Message);
                actionResult = ActionResult.Failure;
            }

            //default
            try
            {
                session.Log(string.Format("Attempt to update default settings: {0}", "MarketplaceEnabled"));

                var isMarketplaceEnabled = GetMarketplaceEnabledFlag(session);
                // LOCATION comes from CustomActionData; the config file is read, updated and saved
                // in that folder, in that order.
                string installationLocation = session.CustomActionData["LOCATION"];
                string configurationFileName = "Fenvato.Smartpoint.config";
                session.Log(string.Format("Installation folder: {0}", installationLocation));

                var configFile = ConfigurationHelper.GetConfigurationFile(installationLocation, configurationFileName, session);
                CustomActionHelper.UpdateConfigFile("MarketplaceEnabled", isMarketplaceEnabled.ToString(), session, configFile, configurationFileName);
                ConfigurationHelper.SaveConfigFile(installationLocation, configurationFileName, configFile, session);
            }
            catch (Exception ex)
            {
                session.Log("Error updating default settings. Message: " + ex.Message);
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }

        private static bool GetMarketplaceEnabledFlag(Session session)
        {
            var marketplaceEnabled = session.CustomActionData["MARKETPLACEENABLED"];
            // A missing or unparsable value gives false; a value of "1" also gives false, because
            // TryParse accepts only true/false text.
            bool.TryParse(marketplaceEnabled, out bool result);

            session.Log("Is Marketplace enabled? " + result);
            return result;
        }
    }
}
