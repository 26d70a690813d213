/*
 * Undoes the extraction of two WebView2 archives. For each one it reads a summary text file under
 * the LOCATION folder that lists one extracted path per line, deletes those paths, and then
 * deletes the summary itself. Inputs come from CustomActionData, the channel a deferred custom
 * action uses for installer properties. A failure on a single entry is logged and turns the result
 * into Failure, but removal goes on with the remaining entries and summaries.
 */
namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;
    
    /// <summary>
    /// Remove the WebView2 files.
    /// </summary>
    public static class RemoveWebView2FilesAction
    {
        /// <summary>
        /// Removes the WebView2 files listed in the unzip summary files of the installation folder.
        /// </summary>
        /// <param name="session">The MSI installer session object.</param>
        /// <returns>The action result of Success or Failure.</returns>
        /// <exception cref="ArgumentNullException">Throws an exception if the session object is null.</exception>
        [CustomAction]
        public static ActionResult RemoveWebView2Files(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            session.Log("Remove WebView2 Action.");
            ActionResult returnCode = ActionResult.Success;
            // Each archive name selects one summary file, and the summaries are processed in this
            // order.
            var filesList = new List<string> { session.CustomActionData["WEBVIEWSDKZIP"], session.CustomActionData["WEBVIEWRUNTIMELOADERZIP"] };
            try
            {
                session.Log("Getting default destination path.");

                String defaultDestinationPath = session.CustomActionData["LOCATION"];

                // Example: LOCATION C:\App and an archive name sdk give C:\App/sdk.txt, and
                // Windows accepts the mixed separators. A missing summary is skipped without
                // changing the result.
                foreach (var fileToClean in filesList)
                {
                    // Construct the path of the unzip file summary.
                    string unzipFilePath = defaultDestinationPath + '/' + fileToClean + ".txt";

                    session.Log("Check if the unzip file summary exists" + unzipFilePath);
                    if (File.Exists(unzipFilePath))
                    {
                        session.Log("Unzip file summary exists" + unzipFilePath);

                        // ReadLines reads lazily, so the summary stays open during the loop and
                        // closes once enumeration ends, before the delete at the bottom.
                        var paths = File.ReadLines(unzipFilePath);

                        var directoriesToClean = new List<string>();
                        foreach (var path in paths)
                        {
                            try
                            {
                                session.Log("Remove " + path);
                                // Files are removed at once; blank lines match neither test and
                                // are ignored.
                                if (File.Exists(path))
                                {
                                    File.Delete(path);
                                }
                                else if (Directory.Exists(path))
                                {
                                    // Directories wait until every listed file is gone, and are
                                    // then removed recursively.
                                    directoriesToClean.Add(path);
                                }
                            }
                            catch (Exception ex)
                            {
                                returnCode = ActionResult.Failure;
                                var message = "Unable to remove webview2 file";
                                session.Log(string.Format("{0}({1}): {2}", message, path, ex));
                            }
                        }

                        foreach (var directory in directoriesToClean)
                        {
                            try
                            {
                                // A listed directory nested inside one removed earlier is already
                                // gone by this point, so its absence is only logged.
                                if (Directory.Exists(directory))
                                {
                                    Directory.Delete(directory, true);
                                }
                                else
                                {
                                    session.Log("Directory not found: " + directory);
                                }
                            }
                            catch (Exception ex)
                            {
                                returnCode = ActionResult.Failure;
                                var message = "Unable to remove webview directory";
                                session.Log(string.Format("{0}({1}): {2}", message, directory, ex));
                            }
                        }

                        // The summary is deleted even when some of its entries failed, so a later
                        // run will not try them again.
                        File.Delete(unzipFilePath);
                    }                   
                }
            }
            catch (Exception ex)
            {
                returnCode = ActionResult.Failure;
                var errorMessage = "Error while removing webview2 files.";
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Message(InstallMessage.Error, new Record { FormatString = errorMessage });
                session.Log(string.Format("{0}: {1}", errorMessage, ex));
            }

            return returnCode;
        }
    }
}
