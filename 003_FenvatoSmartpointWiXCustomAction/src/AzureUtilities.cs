using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Microsoft.Deployment.WindowsInstaller;
using Fenvato.TravelData.Helpers;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Downloads zip packages from an Azure blob container through a configured endpoint and
    /// extracts them. Zips are cached under ProgramData in a folder named after the container.
    /// </summary>
    public class AzureUtilities
    {
        /// <summary>
        /// Downloading latest WebView2 SDK Files asynchronously.
        /// </summary>
        /// <param name="fileNames">names of the zip files to extract or download</param>
        /// <param name="installLocation">where the files will be extracted</param>
        /// <param name="session">it is used to log messages in installation log file</param>
        /// <param name="containerConfigKey">app setting key holding the blob container name</param>
        /// <param name="downloadCategory">category used in log messages and telemetry</param>
        internal static async Task DownloadAndUnzipAsync(List<string> fileNames, string installLocation, Session session, string containerConfigKey, string downloadCategory)
        {
#pragma warning disable CA5398 // Avoid hardcoded SslProtocols values
            // |= adds TLS 1.1 and 1.2 to the protocols already enabled without removing any. The
            // setting is process-wide.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
#pragma warning restore CA5398 // Avoid hardcoded SslProtocols values
            var applicationDataFolder = GetApplicationDataFolder(session, containerConfigKey);

            //Check If the file exists in the applicaion data location and the version is the latest one.
            session.Log("Starting to look for existing " + downloadCategory + " zips inside " + applicationDataFolder +".");

            var utils = new ZipUtilities();

            var downloadTasks = new List<Task>();

            var filesToBeDownloaded = new List<string>();

            foreach (var fileName in fileNames)
            {
                var startTime = DateTime.Now;

                    // Assign zipFileName and zipLocation
                    var zipFileName = fileName;
                    // Uses the same path rule as FilesToBeDownLoaded, so a zip cached by one call
                    // is found by the other.
                    var zipLocation = applicationDataFolder + "\\" + zipFileName;


                    // Check if the zip file is available under apllicationdatafolder
                    // If available, skip downloading and extract the needed files from it.
                    if (File.Exists(zipLocation) && ZipUtilities.IsZipValid(zipLocation))
                    {
                        // File available, just unzip.
                        session.Log("File " + zipLocation + " found. No need to download.");
                        // A valid cached zip is reused here without any timestamp check; freshness
                        // is decided only in FilesToBeDownLoaded.
                        utils.UnzipAndDeleteZipFile(installLocation, session, zipFileName, zipLocation, false);
                        ApplicationInsightsHelperSendEvent(session, downloadCategory + " Extract " + fileName, startTime, true, downloadCategory + " Download Successful");
                    }
                    else
                    {
                        // Path not found or not correct, need to download
                        // Save fileName to be used later.
                        filesToBeDownloaded.Add(fileName);
                    }
            }

            if (filesToBeDownloaded.Count > 0)
            {
                var startTime = DateTime.Now;
                // Now download all files required.
                session.Log(downloadCategory + " files need to be downloaded.");

                // Only "PN", in any letter case, selects production settings. Any other or blank
                // value selects non-production.
                var isProductionEnvironment = !string.IsNullOrWhiteSpace(session.CustomActionData["ENVIRONMENTCONFIG"]) &&
                                              session.CustomActionData["ENVIRONMENTCONFIG"].Equals("PN", StringComparison.InvariantCultureIgnoreCase);

                var azureStorageConnection = GetAzureStorageConnection(isProductionEnvironment);
                var akamaiEndpoint = GetAkamaiEndpoint(isProductionEnvironment);

                // Only whether the connection string is present is logged, so the account key
                // never reaches the log.
                session.Log("AzureStorageConnection: " + (string.IsNullOrEmpty(azureStorageConnection) ? "missing" : "configured"));
                session.Log("akamaiEndpoint: " + akamaiEndpoint);

                var storageAccount = CloudStorageAccount.Parse(azureStorageConnection);
                var blobClient = storageAccount.CreateCloudBlobClient();
                // The same setting names both the blob container and the local cache folder.
                var container = blobClient.GetContainerReference(ConfigurationManager.AppSettings[containerConfigKey]);
                // Create the container if it doesn't already exist.
                container.CreateIfNotExists();

                foreach (var fileName in filesToBeDownloaded)
                {

                    // Assign zipFileName and zipLocation
                    var zipFileName = fileName;
                    var url = GetStorageURLWithSAS(zipFileName, container);
                    url = url.Replace(blobClient.BaseUri.ToString(), akamaiEndpoint);
                    var zipLocation = applicationDataFolder + "\\" + zipFileName;

                    // GetLeftPart(UriPartial.Path) drops the query, so the SAS token is not
                    // written to the log.
                    session.Log("Downloading " + fileName + " file from " + new Uri(url).GetLeftPart(UriPartial.Path));
                    // Downloads start together and run concurrently, sharing one ZipUtilities
                    // instance.
                    var downloadTask = DownloadAndUnzipAsync(url, zipFileName, zipLocation, installLocation, session, utils);
                    downloadTasks.Add(downloadTask);
                    // This event is sent when the download starts, before it completes. Failures
                    // are reported after the wait below.
                    ApplicationInsightsHelperSendEvent(session, downloadCategory + " DownLoad and Extract " + fileName, startTime, true, downloadCategory + " Download Successful");
                }
            }

            if (downloadTasks.Count > 0)
            {
                var aggregationTask = Task.WhenAll(downloadTasks);
                try
                {
                    // Awaiting WhenAll rethrows only the first failure. The catch lets every inner
                    // exception be read from aggregationTask.Exception instead.
                    await aggregationTask;
                }
                catch
                {
                    //the faults are reported and rethrown below
                }
                //Check whether any of the tasks have faulted
                if (aggregationTask.Exception != null)
                {
                    foreach (var ex in aggregationTask.Exception.Flatten().InnerExceptions)
                    {
                        ApplicationInsightsHelperSendEvent(session, ex.Message, DateTime.Now, false, downloadCategory + " Download Fail");
                        ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                        session.Log("InnerException StackTrace of the AggregateException: " + ex.StackTrace);
                    }
                    // Rethrows the whole AggregateException after each inner failure has been
                    // logged and sent.
                    throw aggregationTask.Exception;
                }
            }
        }

        /// <summary>
        /// Finds which WebView2 SDK Files need to be downloaded.
        /// </summary>
        /// <param name="installLocation">Where WebView2 files will be installed</param>
        /// <param name="session">it is used to log messages in installation log file</param>
        public static async Task<List<String>> FilesToBeDownLoaded(List<string> fileNames, string installLocation, Session session, string containerConfigKey)
        {
#pragma warning disable CA5398 // Avoid hardcoded SslProtocols values
            // Makes the same process-wide protocol change as DownloadAndUnzipAsync, since this
            // method runs first.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
#pragma warning restore CA5398 // Avoid hardcoded SslProtocols values

            var startTime = DateTime.Now;
            //Check which files are available in the location
            session.Log("Check files for download");

            var isProductionEnvironment = !string.IsNullOrWhiteSpace(session.CustomActionData["ENVIRONMENTCONFIG"]) &&
                                      session.CustomActionData["ENVIRONMENTCONFIG"].Equals("PN", StringComparison.InvariantCultureIgnoreCase);

            var azureStorageConnection = GetAzureStorageConnection(isProductionEnvironment);
            var akamaiEndpoint = GetAkamaiEndpoint(isProductionEnvironment);

            session.Log("AzureStorageConnection: " + (string.IsNullOrEmpty(azureStorageConnection) ? "missing" : "configured"));
            session.Log("akamaiEndpoint: " + akamaiEndpoint);

            var account = CloudStorageAccount.Parse(azureStorageConnection);

            var applicationDataFolder = GetApplicationDataFolder(session, containerConfigKey);

            var blobClient = account.CreateCloudBlobClient();
            var container = blobClient.GetContainerReference(ConfigurationManager.AppSettings[containerConfigKey]);
            container.CreateIfNotExists();

            var filesToBeDownloaded = new List<string>();
            var utils = new ZipUtilities();

            // Loop through all Files and Download them
            foreach (var fileName in fileNames)
            {
                // Assign locations
                var zipFileName = fileName;
                var zipLocation = applicationDataFolder + "\\" + zipFileName;

                // Check if the zip file is available under apllicationdatafolder
                if (File.Exists(zipLocation) && ZipUtilities.IsZipValid(zipLocation))
                {
                    // if available, get the time of the file.
                    var localFileTimestamp = File.GetLastWriteTime(zipLocation).ToUniversalTime();
                    session.Log("Local WebView2 Files timestamp." + localFileTimestamp.ToString());

                    // compare with the remote time
                    var remoteFileTimestamp = await GetRemoteFileTimestampAsync(GetStorageURLWithSAS(fileName,container).Replace(blobClient.BaseUri.ToString(), akamaiEndpoint),session);
                    session.Log("Remote WebView2 Files timestamp." + remoteFileTimestamp.ToString());

                    // Both sides are UTC. A local copy that is equal or newer is reused.
                    // Last-Modified has one-second resolution, so a local time a few milliseconds
                    // past the remote second still counts as current.
                    if (localFileTimestamp >= remoteFileTimestamp)
                    {
                        // file are the latest version
                        // Skip downloading and extract the needed files from it.
                        session.Log("The latest webview2 sdk already present. No need to download the file again.");
                        // Current zips are extracted here already, so the returned list holds only
                        // files still to download.
                        utils.UnzipAndDeleteZipFile(installLocation, session, zipFileName, zipLocation, false);
                        // Durations are measured from startTime, which is reset at the end of each
                        // loop pass, so each event covers one file.
                        ApplicationInsightsHelperSendEvent(session, "WebView2 SDK Extract - " + fileName, startTime, true, "WebView2 SDK Download Successful");
                    }
                    else
                    {
                        // The timestamp of the file doesn’t match and need to be downloaded.
                        session.Log("File " + zipLocation + " found. But timestamp doesn't match.");
                        filesToBeDownloaded.Add(fileName);
                    }
                }
                else
                {
                    // Path not found or not correct, need to download
                    // Save fileName to the list to be used later to download in bulk
                    filesToBeDownloaded.Add(fileName);
                }

                //soft reset timer
                startTime = DateTime.Now;
            }


            // An empty list means every file was current and has already been extracted.
            return filesToBeDownloaded;
        }

        /// <summary>
        /// Sends one "Smartpoint Installation" event. "DownLoad Duration" is the absolute
        /// difference: start 10:00:00.0 and end 10:00:02.5 give "00:00:02.5000000". "Start Time"
        /// holds only the long date in the current culture, while "End Time" is an invariant
        /// timestamp with milliseconds.
        /// </summary>
        internal static void ApplicationInsightsHelperSendEvent(Session session, string action, DateTime startTime, bool isSuccess = false, string category = "WebView2 SDK Download Successful")
        {
            var endTime = DateTime.Now;
            var endTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            ApplicationInsightsHelper.SendEvent(new Dictionary<string, object>
            {
                {"Category", category},
                {"Version", session.CustomActionData["ProductVersion"]},
                {"DownLoad Duration", endTime.Subtract(startTime).Duration()},
                {"Start Time", startTime.ToLongDateString()},
                {"End Time", endTimeStamp},
                {"IsSuccess", isSuccess},
                {"Message", action}
            }, "Smartpoint Installation");
        }

        /// <summary>
        /// Builds &lt;ProgramData&gt;\&lt;segments&gt;\&lt;container&gt;, creating and logging each
        /// missing level. For example, "A|B" with container "c" gives &lt;ProgramData&gt;\A\B\c.
        /// </summary>
        private static string GetApplicationDataFolder(Session session, string containerConfigKey)
        {
            // Get Application data folder ibn ProgramDataconfiguration
            var programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var programDataFolderSegmentHierarchy = ConfigurationManager.AppSettings["ProgramDataSmartpointFolderHierarchy"];
            // A missing ProgramDataSmartpointFolderHierarchy setting makes this throw
            // NullReferenceException.
            var programDataFolderSegments = programDataFolderSegmentHierarchy.Split('|');
            foreach (var segment in programDataFolderSegments)
            {
                programDataFolder = Path.Combine(programDataFolder, segment);
                if (!Directory.Exists(programDataFolder))
                {
                    session.Log("Creating Directory " + programDataFolder + ".");
                    Directory.CreateDirectory(programDataFolder);
                }
            }

            programDataFolder = Path.Combine(programDataFolder, ConfigurationManager.AppSettings[containerConfigKey]);
            if (!Directory.Exists(programDataFolder))
            {
                session.Log("Creating Directory " + programDataFolder + ".");
                Directory.CreateDirectory(programDataFolder);
            }
            return programDataFolder;
        }

        /// <summary>
        /// Builds a read-only SAS URL valid from 15 minutes ago until
        /// SASTokenExpirationTimeInMinute minutes from now. A missing setting converts to 0, so the
        /// token expires as it is issued.
        /// </summary>
        private static string GetStorageURLWithSAS(string blobName, CloudBlobContainer container)
        {
            //Get a reference to a blob within the container.
            var blob = container.GetBlockBlobReference(blobName);

            //Create a new access policy and define its constraints.
            var adHocSas = new SharedAccessBlobPolicy()
            {
                //When the start time for the SAS is omitted, the start time is assumed to be the time when the storage service receives the request.

                //Allow 15 minutes leeway in case the client's clock is behind the server's clock.
                SharedAccessStartTime = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(15)),

                //Sas url expiration time.
                SharedAccessExpiryTime = DateTime.UtcNow.AddMinutes(Convert.ToInt32(ConfigurationManager.AppSettings["SASTokenExpirationTimeInMinute"])),

                //We don't want anything other than read permission
                Permissions = SharedAccessBlobPermissions.Read
            };

            //Generate the shared access signature on the blob, setting the constraints directly on the signature.
            var sasBlobToken = blob.GetSharedAccessSignature(adHocSas);

            //Return the URI string for the blob, including the SAS token.
            return blob.Uri + sasBlobToken;
        }

        /// <summary>
        /// Downloads a file and unzip that file.
        /// </summary>
        /// <param name="url">url to download</param>
        /// <param name="zipFileName">name of the zip file</param>
        /// <param name="zipLocation">full path where the zip file will be created</param>
        /// <param name="unzipLocation">where WebView2 file will be extracted</param>
        /// <param name="session">it is used to log messages in installation log file</param>
        private static async Task DownloadAndUnzipAsync(string url, string zipFileName, string zipLocation, string unzipLocation, Session session, ZipUtilities utils)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                try
                {
                    // AzureDownloadTimeout is in milliseconds; 300000 gives 00:05:00. A missing or
                    // zero value gives a zero timeout, which HttpClient rejects with
                    // ArgumentOutOfRangeException.
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-zip-compressed"));

                    //Set Download timeout
                    httpClient.Timeout = TimeSpan.FromMilliseconds(Convert.ToInt32(ConfigurationManager.AppSettings["AzureDownloadTimeout"]));
                    session.Log(string.Format("Download timeout set as {0}.", httpClient.Timeout));

                    // GetAsync reads the whole body before returning, so the timeout covers the
                    // full download.
                    var response = await httpClient.GetAsync(new Uri(url));

                    if (response.IsSuccessStatusCode)
                    {
                        //Copying WebView2 files zip to application data position
                        using (var fileStream = new FileStream(zipLocation, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // FileMode.Create overwrites any zip of the same name. FileShare.None
                            // keeps other handles off the file until the copy is done.
                            await response.Content.CopyToAsync(fileStream);
                        }

                        //Unzip the webview2 files
                        utils.UnzipAndDeleteZipFile(unzipLocation, session, zipFileName, zipLocation, false);
                    }
                    else
                    {
                        // The HttpException keeps the status code, and its message shows only the
                        // path part of the URL, leaving the SAS token out.
                        throw new HttpException(Convert.ToInt32(response.StatusCode), "Error occurred while fetching content from " + new Uri(url).GetLeftPart(UriPartial.Path));
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// The production flag only chooses which app setting is read. Both branches return null
        /// when the setting is absent.
        /// </summary>
        private static string GetAzureStorageConnection(bool isProductionEnvironment)
        {
            if (!isProductionEnvironment)
            {
                return ConfigurationManager.AppSettings["AzureStorageConnectionStringNonProd"];

            }
            return ConfigurationManager.AppSettings["AzureStorageConnectionStringProd"];
        }

        private static string GetAkamaiEndpoint(bool isProductionEnvironment)
        {
            if (!isProductionEnvironment)
            {
                return ConfigurationManager.AppSettings["AkamaiEndpointNonProd"];

            }
            return ConfigurationManager.AppSettings["AkamaiEndpointProd"];
        }

        /// <summary>
        /// Helper function to get the date and time of the remote file.
        /// </summary>
        /// <param name="url">url of the file to download</param>
        /// <param name="session">for logging purpose</param>
        /// <returns>returns the latest modification date. Version number not required because that is integrated with URL.</returns>
        private static async Task<DateTime> GetRemoteFileTimestampAsync(string url, Session session)
        {
            // HEAD fetches only headers, so Last-Modified is read without transferring the zip.
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "HEAD";
            webRequest.Accept = "application/x-zip-compressed";

            webRequest.Timeout = Convert.ToInt32(ConfigurationManager.AppSettings["AzureDownloadTimeout"]);

            try
            {
                using (var httpWebResponse = (HttpWebResponse)await webRequest.GetResponseAsync())
                {
                    session.Log(string.Format("File {0} last modified time {1}.", new Uri(url).GetLeftPart(UriPartial.Path), httpWebResponse.LastModified));
                    // Converted to UTC to match the local timestamp in FilesToBeDownLoaded.
                    return httpWebResponse.LastModified.ToUniversalTime();
                }
            }
            catch (Exception)
            {
                // The failure is logged and rethrown, so a failed remote check aborts
                // FilesToBeDownLoaded.
                session.Log("Failed to read the File " + new Uri(url).GetLeftPart(UriPartial.Path) + " from Azure");
                throw;
            }
        }


    }
}
