/*
 * Makes sure the two zips named by WEBVIEWSDKZIP and WEBVIEWRUNTIMELOADERZIP in the custom action
 * data end up extracted under LOCATION. When a network is available, AzureUtilities first extracts
 * any cached zips that are as new as the remote blob and returns the rest. Only those are then
 * downloaded and unzipped, with the async calls blocked on through Result and Wait. Having no
 * network, or any exception, is logged, sent as telemetry, shown to the user as an error and
 * returns Failure.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using System.Net.NetworkInformation;
using System.Web;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public static class DownloadWebView2Action
    {
        /// <summary>
        /// App setting key for the blob container name; AzureUtilities also uses that name as the
        /// local cache subfolder under ProgramData.
        /// </summary>
        private const string WebView2BlobContainerConfigKey = "WebView2BlobContainerName";

        /// <summary>
        /// Downloading lates WebView2 Files Zip.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult DownloadWebView2(Session session)
        {

            if (session == null) { throw new ArgumentNullException(nameof(session)); }

            ActionResult result = ActionResult.Success;

            try
            {
                //Get the install location
                session.Log("Getting default destination path.");
                var installLocation = session.CustomActionData["LOCATION"];

                //file list to be downloaded
                var blobFileList = new List<string>() { session.CustomActionData["WEBVIEWSDKZIP"], session.CustomActionData["WEBVIEWRUNTIMELOADERZIP"] };

                //check internet connection
                session.Log("Check if there is internet connection.");
                // This only reports that some network interface is up; if the storage endpoint
                // cannot be reached, the error surfaces as an exception caught below.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    //get the list of files which need to be downloaded from azure
                    var fileList = AzureUtilities.FilesToBeDownLoaded(blobFileList, installLocation, session, WebView2BlobContainerConfigKey).Result;

                    // An empty list means every zip was already current and was extracted during
                    // the check, so no download is needed.
                    if (fileList != null && fileList.Count > 0)
                    {
                        session.Log("WebView2 Files are found for download.");

                        // Wait rethrows download faults wrapped in an AggregateException, which
                        // the catch below handles.
                        AzureUtilities.DownloadAndUnzipAsync(fileList, installLocation, session, WebView2BlobContainerConfigKey, "WebView2 SDK").Wait();
                    }                    
                }
                else
                {
                    result= ActionResult.Failure;
                    string message = "No internet connection. This installer requires internet. " + System.Environment.NewLine + "Please, connect to internet before launching the installer again.";
                    AzureUtilities.ApplicationInsightsHelperSendEvent(session, message, DateTime.Now, false, "WebView2 SDK Download Fail");
                    session.Message(InstallMessage.Error, new Record { FormatString = message });
                    session.Log(message);
                }

            }
            catch (Exception ex)
            {
                // The full exception goes only to the install log; the user sees the generic
                // message.
                result = ActionResult.Failure;
                string exceptionMessage = "Error while downloading or installing webview2 files.";
                AzureUtilities.ApplicationInsightsHelperSendEvent(session, exceptionMessage, DateTime.Now, false, "WebView2 SDK Download Fail");
                session.Message(InstallMessage.Error, new Record { FormatString = exceptionMessage });
                session.Log(string.Format("{0}: {1}", exceptionMessage, ex));

            }


            return result;
        }
    }
}
