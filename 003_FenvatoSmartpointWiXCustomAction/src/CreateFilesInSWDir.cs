/*
 * Windows Installer custom actions that write and delete small pointer text files in the folder
 * given by the SWDIR property, delete feature XML files from a fixed features folder, and move a
 * backed-up DLL back into SWDIR. Each pointer file holds one line: the full path of an installed
 * executable. CreateFilesSWDIR and RemoveFilesSWDIR load the IsPreview property into the static
 * isPreview field before calling their private helpers. The helpers read only that field to choose
 * between the normal and "Preview" file names, so the field must be set first. Paths are built by
 * plain string concatenation, so SWDIR and INSTALLLOCATION are expected to end with a directory
 * separator.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Handle file creation in SWDIR
    /// </summary>
    public class CreateFilesInSWDir
    {
        /// <summary>
        /// Shared by the create and remove helpers; it holds whatever the most recent
        /// CreateFilesSWDIR or RemoveFilesSWDIR call read from IsPreview.
        /// </summary>
        private static bool isPreview;
        /// <summary>
        /// For preview installs, RemoveGdAuditFeaturesFile replaces "Smartpoint" with
        /// "SmartpointPreview" in these names, so "340_Smartpoint_Startup.xml" becomes
        /// "340_SmartpointPreview_Startup.xml".
        /// </summary>
        private const string SpAutoStartConfigFileName = "340_Smartpoint_Startup.xml";
        private const string SpWorkAreaChangeFileName = "350_Smartpoint_WorkAreaChange.xml";
        private const string SpSwitchableAccessFileName = "360_Smartpoint_SwitchableAccess.xml";
        private const string SpSplashMessageFileName = "995_Smartpoint_SplashMessage.xml";

        [CustomAction]
        public static ActionResult CreateFilesSWDIR(Session session)
        {
            session.Log("Creating files in SWDIR...");

            isPreview = IsSmartpointPreview(session);
            session.Log("IsPreview: " + isPreview);
            session.Log("Creating files in SWDIR...");

            // Both values are joined directly to file names. An SWDIR of "C:\fp\swdir\" gives
            // "C:\fp\swdir\SmartpointFolder.txt"; without the trailing backslash the file name
            // would run into the folder name.
            string swdir = session["SWDIR"];
            string installdir = session["INSTALLLOCATION"];
            isPreview = IsSmartpointPreview(session);
            session.Log("IsPreview: " + isPreview);            
            session.Log("installdir: " + installdir);
            session.Log("swdir: " + swdir);

            session.Log("Creating SmartpointFolder.txt in SWDIR...");
            // There is no catch here, so an exception from writing any one file leaves the action
            // and skips the files after it.
            CreateSmartpointFolderFile(swdir, installdir);
            session.Log("SmartpointFolder.txt Created in SWDIR.");

            session.Log("Creating SmartpointSplashFolder.txt in SWDIR...");
            CreateSmartpointSplashFolderFile(swdir, installdir);
            session.Log("SmartpointSplashFolder.txt Created in SWDIR.");

            session.Log("Creating SmartpointPipeClient.txt in SWDIR...");
            CreateSmartpointPipeClientFile(swdir, installdir);
            session.Log("SmartpointPipeClient.txt Created in SWDIR.");

            session.Log("Files Created in SWDIR.");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveFilesSWDIR(Session session)
        {
            // Reading the flag here makes removal target the same file names that creation wrote
            // under the same IsPreview value.
            isPreview = IsSmartpointPreview(session);
            session.Log("IsPreview: " + isPreview);

            session.Log("Deleting files from SWDIR...");

            string swdir = session["SWDIR"];
            
            session.Log("Deleting SmartpointFolder.txt from SWDIR...");
            RemoveSmartpointFolderFile(swdir);
            session.Log("SmartpointFolder.txt deleted from SWDIR.");

            session.Log("Deleting SmartpointSplashFolder.txt from SWDIR...");            
            RemoveSmartpointSplashFolderFile(swdir);
            session.Log("SmartpointSplashFolder.txt deleted from SWDIR.");

            session.Log("Creating SmartpointPipeClient.txt from SWDIR...");
            RemoveSmartpointPipeClientFile(swdir);
            session.Log("SmartpointPipeClient.txt Created from SWDIR.");

            session.Log("Files Created in SWDIR.");

            return ActionResult.Success;
        }

        /// <summary>
        /// This is an absolute path, so these deletions do not depend on SWDIR.
        /// </summary>
        private const string GdAuditFeaturesFolder = "C:\\fp\\swdir\\CustomViewpoint\\LocalScripts\\GDAUDIT\\features\\";

        [CustomAction]
        public static ActionResult RemoveGdAuditFeaturesFiles(Session session)
        {
            // Each call reads IsPreview again, so this action does not rely on the static field
            // being set.
            RemoveGdAuditFeaturesFile(session, SpAutoStartConfigFileName);
            RemoveGdAuditFeaturesFile(session, SpWorkAreaChangeFileName);
            RemoveGdAuditFeaturesFile(session, SpSwitchableAccessFileName);
            RemoveGdAuditFeaturesFile(session, SpSplashMessageFileName);
            
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpdateGdLogonDll(Session session)
        {
            // The backup folder is SWDIR with "SpBackup" appended, for example
            // "C:\fp\swdir\SpBackup". When the folder is absent, nothing is moved.
            var bkpFolder = string.Format("{0}SpBackup", session["SWDIR"]);

            if (Directory.Exists(bkpFolder))
            {
                // Directory.Delete without the recursive flag succeeds only if the folder is empty
                // once the DLL has been moved out; otherwise it throws.
                HelperMethods.MoveFile($"{bkpFolder}\\FpLogon.dll", $"{session["SWDIR"]}FpLogon.dll");
                Directory.Delete($"{bkpFolder}");
            }

            return ActionResult.Success;
        }

        private static void RemoveSmartpointFolderFile(string swdir)
        {
            // Chooses the name with the same rule as CreateSmartpointFolderFile.
            string smartpointFilePath = isPreview ? "SmartpointFolderPreview.txt" : "SmartpointFolder.txt";
            RemoveFile($"{swdir}{smartpointFilePath}");
        }

        private static void RemoveSmartpointSplashFolderFile(string swdir)
        {
            string smartpointFilePath = isPreview ? "SmartpointSplashFolderPreview.txt" : "SmartpointSplashFolder.txt";
            RemoveFile($"{swdir}{smartpointFilePath}");
        }

        private static void RemoveSmartpointPipeClientFile(string swdir)
        {
            string smartpointFilePath = isPreview ? "SmartpointPipeClientPreview.txt" : "SmartpointPipeClient.txt";
            RemoveFile($"{swdir}{smartpointFilePath}");
        }

        private static void RemoveFile(string file)
        {
            // A missing file is skipped, so removal can run again without error.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        private static void CreateSmartpointFolderFile(string swdir, string installdir)
        {
            // The file content is installdir plus the executable name, for example "C:\App\"
            // becomes "C:\App\Fenvato.Smartpoint.Startup.exe".
            string installedFilePath = installdir + @"Fenvato.Smartpoint.Startup.exe";
            string smartpointFilePath = isPreview ? "SmartpointFolderPreview.txt" : "SmartpointFolder.txt";
            CreateFile($"{swdir}{smartpointFilePath}", installedFilePath);
        }

        private static void CreateSmartpointSplashFolderFile(string swdir, string installdir)
        {
            string installedFilePath = installdir + @"Fenvato.SmartPointSplashMessage.exe";
            string smartpointFilePath = isPreview ? "SmartpointSplashFolderPreview.txt" : "SmartpointSplashFolder.txt";
            CreateFile($"{swdir}{smartpointFilePath}", installedFilePath);
        }

        private static void CreateSmartpointPipeClientFile(string swdir, string installdir)
        {
            string installedFilePath = installdir + @"Fenvato.Smartpoint.PipeClient.exe";
            string smartpointFilePath = isPreview ? "SmartpointPipeClientPreview.txt" : "SmartpointPipeClient.txt";
            CreateFile($"{swdir}{smartpointFilePath}", installedFilePath);
        }

        /// <summary>
        /// StreamWriter(path) creates the file or overwrites an existing one. WriteLine adds a
        /// newline after the path.
        /// </summary>
        private static void CreateFile(string file, string content)
        {
            using (StreamWriter sourceFile = new StreamWriter(file))
            {
                sourceFile.WriteLine(content);
                sourceFile.Close();
            }
        }

        /// <summary>
        /// bool.TryParse yields false for a null, empty or unrecognized value, and for "1". It
        /// accepts "true" in any letter case. An exception is logged and sent as telemetry, and the
        /// method then returns false.
        /// </summary>
        private static bool IsSmartpointPreview(Session session)
        {
            var isSmartpointPreview = false;

            try
            {
                bool.TryParse(session["IsPreview"], out isSmartpointPreview);

                if (isSmartpointPreview)
                {
                    session.Log("a PREVIEW version of Smartpoint is being installed!");
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("an error occurred while checking if its a Preview version! " + ex.Message);
            }

            return isSmartpointPreview;
        }
        
        /// <summary>
        /// Works out the preview name for this file, then deletes it from the fixed features
        /// folder.
        /// </summary>
        private static void RemoveGdAuditFeaturesFile(Session session, string fileName)
        {
            var isPreviewVersion = IsSmartpointPreview(session);
            fileName = isPreviewVersion ? fileName.Replace("Smartpoint", "SmartpointPreview") : fileName;
            HelperMethods.DeleteFile($"{GdAuditFeaturesFolder}{fileName}");
        }
    }
}
