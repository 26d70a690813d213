/*
 * Custom actions that set the "Skin" setting both in every user's roaming settings and in the
 * default config file in the LOCATION folder. UpdateSkin takes the skin name from SKINNAME in
 * CustomActionData, while SetDefaultSkinAction uses a fixed skin DLL name. Both go through
 * UpdateSkinSetting. There, a roaming failure is only logged and reported as telemetry, and only a
 * failure on the default config makes the action return Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Linq;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Handles the skins on roaming and machine configuration
    /// </summary>
    public class UpdateSkinAction
    {
        [CustomAction]
        public static ActionResult UpdateSkin(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // The value is passed on as is, with no check for an empty name.
            string skinName = GetSkinName(session);
            
            return UpdateSkinSetting(session, skinName);
        }
        
        [CustomAction]
        public static ActionResult SetDefaultSkinAction(Session session)
        {
            // Fixed skin DLL name; the same value is written to SkinType in UpdateSettings.
            string skinName = "Fenvato.Smartpoint.Skin.MultiWindow.dll";
            
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            return UpdateSkinSetting(session, skinName);
        }

        private static ActionResult UpdateSkinSetting(Session session, string skinName)
        {
            ActionResult actionResult = ActionResult.Success;

            //roaming
            try
            {
                session.Log(string.Format("Attempt to update roaming settings: {0}", "Skin"));

                string usersFolderName = CustomActionHelper.GetUsersFolderPath(session);
                session.Log(string.Format("Users folder name: {0}", usersFolderName));

                var roamingFolders = CustomActionHelper.GetFenvatoRoamingPaths(usersFolderName, session).ToList();
                // The setter used for boolean settings is given the skin DLL name as a text value.
                ConfigurationHelper.SetBooleanUserSettingOnRoamingFolder("Skin", skinName, roamingFolders, session);
            }
            catch (Exception ex)
            {
                // Unlike the default-config block, this catch leaves actionResult unchanged, so a
                // roaming failure still returns Success.
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error updating roaming settings. Message: " + ex.Message);
            }

            //default
            try
            {
                session.Log(string.Format("Attempt to update default settings: {0}", "Skin"));

                string installationLocation = session.CustomActionData["LOCATION"];
                string configurationFileName = "Fenvato.Smartpoint.config";
                session.Log(string.Format("Installation folder: {0}", installationLocation));

                // Read, update and save happen in this order against the same configFile object. A
                // failure at any step skips the save.
                var configFile = ConfigurationHelper.GetConfigurationFile(installationLocation, configurationFileName, session);
                CustomActionHelper.UpdateConfigFile("Skin", skinName, session, configFile, configurationFileName);
                ConfigurationHelper.SaveConfigFile(installationLocation, configurationFileName, configFile, session);
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error updating default settings. Message: " + ex.Message);
                actionResult = ActionResult.Failure;
            }

            return actionResult;
        }

        private static string GetSkinName(Session session)
        {
            var skinName = session.CustomActionData["SKINNAME"];
            session.Log("Skin name: " + skinName);
            return skinName;
        }
    }
}
