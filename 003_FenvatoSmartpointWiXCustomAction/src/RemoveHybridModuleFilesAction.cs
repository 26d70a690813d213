namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using System;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// Remove the Hybrid Module files.
    /// </summary>
    public static class RemoveHybridModuleFilesAction
    {
        /// <summary>
        /// Removes the Hybrid Module files stored in the roaming application data folder.
        /// </summary>
        /// <param name="session">The MSI installer session object.</param>
        /// <returns>The action result of Success or Failure.</returns>
        /// <exception cref="ArgumentNullException">Throws an exception if the session object is null.</exception>
        [CustomAction]
        public static ActionResult RemoveHybridModuleFiles(Session session)
        {
            // The null check comes before CloseApplications so an invalid call fails before any
            // process is touched.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // Applications are closed first so open files under the folder do not block deletion.
            CloseApplicationsAction.CloseApplications(session);

            session.Log("Remove Hybrid Module Action.");
            ActionResult returnCode = ActionResult.Success;

            try
            {
                session.Log("Getting default destination path.");

                // Construct the destination path contaning the Hybrid Module files.
                string hmPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato", "0250.00.StandardWebPlugins");
                session.Log("Hybrid Module Path:" + hmPath);

                // Subfolders are deleted one by one so one locked folder is logged and the rest
                // are still removed.
                if (Directory.Exists(hmPath))
                {
                    var paths = Directory.GetDirectories(hmPath);
                    foreach (var path in paths)
                    {
                        try
                        {
                            Directory.Delete(path, true);
                        }
                        catch (Exception ex)
                        {
                            // Failure is recorded but the loop continues; the action still tries
                            // the remaining folders and the root.
                            returnCode = ActionResult.Failure;
                            var message = "Unable to remove Hybrid Module directory";
                            session.Log(string.Format("{0}({1}): {2}", message, path, ex));
                        }
                    }
                }

                // If a subfolder stayed locked, this recursive delete throws and the outer catch
                // reports it with an error dialog and telemetry.
                if (Directory.Exists(hmPath))
                {
                    Directory.Delete(hmPath, true);
                    session.Log("Directory Removed successfully: " + hmPath);
                }
            }
            catch (Exception ex)
            {
                returnCode = ActionResult.Failure;
                var errorMessage = "Error while removing Hybrid Module files.";
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Message(InstallMessage.Error, new Record { FormatString = errorMessage });
                session.Log(string.Format("{0}: {1}", errorMessage, ex));
            }

            return returnCode;
        }
    }
}
