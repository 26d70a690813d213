/*
 * Two custom actions that delete cached plugin list files: one for the Smartpoint cache path, one
 * for the GARRINO path. Both read USERNAME from CustomActionData, get the matching file paths from
 * CustomActionHelper.GetWindowsUsersPaths under the application data folder, and delete each file.
 * They always return Success, so a failed deletion never fails the installation.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class RemovePluginsCacheAction
    {
        private const string CacheFileRelativePath = "/FENVATO/SMARTPOINT/CACHEDPLUGINS.XML";
        private const string GarrinoCacheFileRelativePath = "/GARRINO/CREA Advance/CACHEDPLUGINS.XML";

        [CustomAction]
        public static ActionResult RemovePluginsCache(Session session)
        {
            var actionResult = ActionResult.Success;
            var baseDirectory = string.Empty;
            var targetDirectory = string.Empty;
            var userName = session.CustomActionData["USERNAME"];
            var applicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            session.Log("Attempting to remove plugins cache file");
            try
            {
                // The first File.Delete that throws stops the loop and leaves later files in
                // place. The baseDirectory and targetDirectory out values are logged in the catch
                // so the failing location can be traced. File.Delete does not throw for a missing
                // file whose folder exists.
                foreach (var pluginsCacheFile in CustomActionHelper.GetWindowsUsersPaths(session, userName, applicationDataFolderPath, CacheFileRelativePath, out baseDirectory, out targetDirectory))
                {
                    File.Delete(pluginsCacheFile);
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log(String.Format("baseDirectory: {0}\n targetDirectory: {1}\n An error has ocurred when deleting plugin cache files: {2}\n",
                    baseDirectory,
                    targetDirectory,
                    ex.Message));
            }

            return actionResult;
        }

        [CustomAction]
        public static ActionResult RemoveGarrinoPluginsCache(Session session)
        {
            var actionResult = ActionResult.Success;
            var baseDirectory = string.Empty;
            var targetDirectory = string.Empty;
            var userName = session.CustomActionData["USERNAME"];
            var applicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            session.Log("Attempting to remove GARRINO plugins cache file");
            try
            {
                // Same handling as RemovePluginsCache, but with GarrinoCacheFileRelativePath.
                foreach (var pluginsCacheFile in CustomActionHelper.GetWindowsUsersPaths(session, userName, applicationDataFolderPath, GarrinoCacheFileRelativePath, out baseDirectory, out targetDirectory))
                {
                    File.Delete(pluginsCacheFile);
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log(String.Format("baseDirectory: {0}\n targetDirectory: {1}\n An error has ocurred when deleting plugin cache files: {2}\n",
                    baseDirectory,
                    targetDirectory,
                    ex.Message));
            }

            return actionResult;
        }
    }
}
