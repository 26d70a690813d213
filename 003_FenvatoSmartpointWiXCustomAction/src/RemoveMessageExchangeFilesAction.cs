namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using System;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// Remove the Message Exchange files.
    /// </summary>
    public static class RemoveMessageExchangeFilesAction
    {
        /// <summary>
        /// Removes the Message Exchange files stored in the roaming application data folder.
        /// </summary>
        /// <param name="session">The MSI installer session object.</param>
        /// <returns>The action result of Success or Failure.</returns>
        /// <exception cref="ArgumentNullException">Throws an exception if the session object is null.</exception>
        [CustomAction]
        public static ActionResult RemoveMessageExchangeFiles(Session session)
        {
            // No applications are closed here, unlike the Hybrid Module action, so a running
            // process holding these files makes deletion fail.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            session.Log("Remove Message Exchange Action.");
            ActionResult returnCode = ActionResult.Success;

            try
            {
                session.Log("Getting default destination path.");

                // Construct the destination path contaning the Message Exchange files.
                string mePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato.MessageExchange");
                session.Log("Fenvato.MessageExchange Path:" + mePath);

                // Per-subfolder deletes let one locked folder be skipped with a log entry while
                // the others are removed.
                if (Directory.Exists(mePath))
                {
                    var paths = Directory.GetDirectories(mePath);
                    foreach (var path in paths)
                    {
                        try
                        {
                            Directory.Delete(path, true);
                        }
                        catch (Exception ex)
                        {
                            // Later folders are still attempted after a failure.
                            returnCode = ActionResult.Failure;
                            var message = "Unable to remove Fenvato.MessageExchange directory";
                            session.Log(string.Format("{0}({1}): {2}", message, path, ex));
                        }
                    }
                }

                // Removes the root and any loose files in it; throws to the outer catch if
                // anything is still locked.
                if (Directory.Exists(mePath))
                {
                    Directory.Delete(mePath, true);
                    session.Log("Directory Removed successfully: " + mePath);
                }
            }
            catch (Exception ex)
            {
                returnCode = ActionResult.Failure;
                var errorMessage = "Error while removing Message Exchange files.";
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Message(InstallMessage.Error, new Record { FormatString = errorMessage });
                session.Log(string.Format("{0}: {1}", errorMessage, ex));
            }

            return returnCode;
        }
    }
}
