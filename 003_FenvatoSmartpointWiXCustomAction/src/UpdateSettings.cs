/*
 * Custom action that writes a fixed set of default user settings into every user's roaming
 * settings folder. Most settings get constant values. The paging settings are scoped to individual
 * plugin DLLs. The analytics setting follows ISANALYTICSENABLED from CustomActionData. All writes
 * share one try block, so the first exception stops the rest and the action returns Failure.
 * Writes done before the exception stay in place.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Linq;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Update settings on roaming folder and config file
    /// The update and first run phase are way too different.
    /// On first run, we want to support multiple users, so, we need to add default settings
    /// to all users on machines
    /// On update, we do not want to restore default setting for each user, we just need to update the settings on the 
    /// folder because the folders are already there.
    /// </summary>
    public class UpdateSettings
    {
        /// <summary>
        /// Key in CustomActionData; analytics is switched on only when its value is exactly "1".
        /// </summary>
        private const string IsAnalyticsEnabled = "ISANALYTICSENABLED";
        private const string EnableAnalyticsSetting = "EnableAnalytics";
        /// <summary>
        /// Lowercase text values handed to the settings helpers.
        /// </summary>
        private const string True = "true";
        private const string False = "false";

        [CustomAction]
        public static ActionResult UpdateRoaming(Session session)
        {
            ActionResult actionResult = ActionResult.Success;

            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                session.Log("Attempt to update roaming settings");

                string usersFolderName = CustomActionHelper.GetUsersFolderPath(session);
                session.Log(string.Format("Users folder name: {0}", usersFolderName));

                var roamingFolders = CustomActionHelper.GetFenvatoRoamingPaths(usersFolderName, session).ToList();
                // Each call applies one setting to every folder in roamingFolders. The order
                // matters only in that a failure stops the calls after it.
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("FirstRun", True, roamingFolders, session);
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("UseManagedCommunications", False, roamingFolders, session);
                // true.ToString() gives "True", which differs in case from the True constant used
                // on the other lines.
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("DisplayLoginWindow", true.ToString(), roamingFolders, session);
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("CheckTerminalServices", False, roamingFolders, session);
                // Sets EnablePaging for one plugin DLL at a time: on for the three entries here,
                // off for the two below.
                ConfigurationHelper.UpdatePluginUserSettingOnRoamingFolder("EnablePaging", True, "0100.00.AirAvailability.dll", roamingFolders, session);
                ConfigurationHelper.UpdatePluginUserSettingOnRoamingFolder("EnablePaging", True, "0160.00.FareDisplay.dll", roamingFolders, session);
                ConfigurationHelper.UpdatePluginUserSettingOnRoamingFolder("EnablePaging", True, "0170.00.FocalpointShopping.dll", roamingFolders, session);
                ConfigurationHelper.UpdatePluginUserSettingOnRoamingFolder("EnablePaging", False, "0300.00.HotelAvailability.dll", roamingFolders, session);
                ConfigurationHelper.UpdatePluginUserSettingOnRoamingFolder("EnablePaging", False, "0400.00.CarAvailability.dll", roamingFolders, session);
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("EnableViewpointCom", True, roamingFolders, session);
                // The same setter is given a DLL file name as its value, not true or false.
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("SkinType", "Fenvato.Smartpoint.Skin.MultiWindow.dll", roamingFolders, session);
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("ShowIntroToFlexWindows", False, roamingFolders, session);

                session.Log("Attempting to update Analytics settings");
                // Any value other than "1", such as "0", "true" or an empty string, takes the else
                // branch and writes false.
                if (!string.IsNullOrEmpty(session.CustomActionData[IsAnalyticsEnabled])
                    && session.CustomActionData[IsAnalyticsEnabled] == "1")
                {
                    ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder(EnableAnalyticsSetting, True, roamingFolders, session);
                    session.Log("Analytics settings updated to true");
                }
                else
                {
                    ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder(EnableAnalyticsSetting, False, roamingFolders, session);
                    session.Log("Analytics settings updated to false");
                }
            }
            catch (Exception ex)
            {
                session.Log("Error updating roaming settings. Message: " + ex.Message);
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }
    }
}
