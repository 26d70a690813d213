/*
 * Deletes SmartpointUpdateCatalogue.xml from Fenvato\Smartpoint\Core under the roaming application
 * data folder of the account running the action, leaving the folder itself in place. A missing
 * folder or file means Success with nothing done. A failed delete is logged, sent to telemetry and
 * returns Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class RemoveCacheFolder
    {
        [CustomAction]
        public static ActionResult RemoveSmartpointUpdatesCacheFolder(Session session)
        {
            var result = ActionResult.Success;
            session.Log("Starting removing Smartpoint updates catalogue (if exists) ...");

            var cachedSmartpointFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato", "Smartpoint", "Core");

            if (Directory.Exists(cachedSmartpointFolderPath) && File.Exists(Path.Combine(cachedSmartpointFolderPath, "SmartpointUpdateCatalogue.xml")))
            {
                session.Log("Catalogue already exists. Proceeding to clean it...");
                try
                {
                    var catalogueFileInfo = new FileInfo(Path.Combine(cachedSmartpointFolderPath, "SmartpointUpdateCatalogue.xml"));
                    catalogueFileInfo.Delete();
                }
                catch (Exception ex)
                {
                    ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                    session.Log("Error removing the catalogue: " + ex.Message);
                    result = ActionResult.Failure;
                }
                session.Log("Catalogue already removed");
            }

            return result;
        }
    }
}
