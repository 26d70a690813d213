/*
 * Windows Installer custom actions that delete Smartpoint data from every user profile on the
 * machine. Both public actions get the profiles root from GetUsersFolderPath and list each profile
 * folder under it. For each profile they build candidate folders and pass each one to
 * RemoveFoldersAndFiles, which deletes it depth-first through DeleteDirectory.
 * RemoveAllUserInstances targets the roaming Core folders, plus any in-profile Core folder
 * recorded in an InstallationData.xml. RemoveAllUserSettings has paths to remove only when the
 * IsPreview session property parses as true.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class RemoveAllUserInstancesAction
    {

        /// <summary>
        /// Candidate folders are collected before the try block, so the try covers only the
        /// deletions. The first folder whose deletion throws ends the loop and leaves later folders
        /// untouched. The exception is sent to telemetry and the action returns Failure.
        /// </summary>
        [CustomAction]
        public static ActionResult RemoveAllUserInstances(Session session)
        {
            var result = ActionResult.Success;
            session.Log("Attempt to remove all the user instance Smartpoint directories");

            var smartpointInstancePaths = GetSmartpointInstancePaths(GetUsersFolderPath(session), session);

            try
            {
                foreach (var loopInstance in smartpointInstancePaths)
                {
                    RemoveFoldersAndFiles(loopInstance, session);
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log(string.Format("Error removing Smartpoint user folders. Message: {0}", ex.Message));
                result = ActionResult.Failure;
            }

            return result;
        }

        /// <summary>
        /// Uses the same flow as RemoveAllUserInstances, but over the settings folders from
        /// GetSmartpointUserRoamingPaths. When that list is empty (IsPreview not true), the action
        /// only logs and returns Success.
        /// </summary>
        [CustomAction]
        public static ActionResult RemoveAllUserSettings(Session session)
        {
            var result = ActionResult.Success;
            session.Log("Attempt to remove all the user settings Smartpoint directories");

            var smartpointUSerRoamingPaths = GetSmartpointUserRoamingPaths(GetUsersFolderPath(session), session);

            try
            {
                foreach (var loopPath in smartpointUSerRoamingPaths)
                {
                    RemoveFoldersAndFiles(loopPath, session);
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log(string.Format("Error removing Smartpoint user settings. Message: {0}", ex.Message));
                result = ActionResult.Failure;
            }

            return result;
        }

        /// <summary>
        /// For each profile folder, builds the default Core path and adds it whenever it exists. If
        /// that folder lacks Fenvato.Smartpoint.App.exe, it also reads the first CoreDir element of
        /// the InstallationData.xml there. That recorded path is added only when IsInsideFolder
        /// places it under the same profile, so one profile can contribute two folders.
        /// </summary>
        private static IEnumerable<string> GetSmartpointInstancePaths(string usersRootFolder, Session session)
        {
            session.Log("Starting checking whether all the users have an instance of Smartpoint copied in their roaming folders");

            var smartpointDirectories = new List<string>();

            foreach (var loopUserPathFolder in Directory.GetDirectories(usersRootFolder))
            {
                var isPreviewSmartpoint = IsSmartpointPreview(session);
                var isWinXP = IsWinXP(session);

                session.Log("Is Windows XP? " + isWinXP.ToString());

                // An empty segment adds nothing in Path.Combine, so on XP this gives
                // "<profile>\Application Data\Fenvato\Smartpoint\Core".
                var folderPath = Path.Combine(
                    loopUserPathFolder,
                    isWinXP ? "Application Data" : "AppData",
                    isWinXP ? string.Empty : "Roaming",
                    !isPreviewSmartpoint ? "Fenvato" : "Fenvato.Preview",
                    "Smartpoint",
                    "Core");

                session.Log("Checking Smartpoint instances at '" + folderPath + "'..");

                if (Directory.Exists(folderPath))
                {

                    if (!File.Exists(Path.Combine(folderPath, "Fenvato.Smartpoint.App.exe")))
                    {
                        session.Log(string.Format("Customized Smartpoint instance detected. Start checking for installation data file."));
                        var infoFile = Path.Combine(folderPath, "InstallationData.xml");

                        if (File.Exists(infoFile))
                        {
                            var installedFolderPath =
                                XDocument.Load(infoFile).Descendants("CoreDir").FirstOrDefault();
                            if (installedFolderPath != null)
                            {
                                var folderValue = installedFolderPath.Attributes("value").FirstOrDefault();

                                if (folderValue != null)
                                {
                                    // A recorded path that is relative, lies outside the profile,
                                    // or passes through a linked folder is only logged here. A
                                    // CoreDir written with an unexpanded %APPDATA% prefix, as
                                    // SmartpointInfoFileHelper writes it, is not rooted and so is
                                    // skipped.
                                    if (IsInsideFolder(folderValue.Value, loopUserPathFolder))
                                    {
                                        smartpointDirectories.Add(folderValue.Value);
                                    }
                                    else
                                    {
                                        session.Log(string.Format("Core path '{0}' on {1} is outside the user folder '{2}' and is skipped", folderValue.Value, infoFile, loopUserPathFolder));
                                    }
                                }
                            }
                            else
                            {
                                session.Log(string.Format("Core path missing on {0}", infoFile));
                            }
                        }
                        else
                        {
                            session.Log(string.Format("No Smartpoint instance found in the user roaming folder."));
                        }
                    }
                    smartpointDirectories.Add(folderPath);
                    session.Log("User's path added to the list: " + folderPath);
                }
                else
                {
                    session.Log("The instance folder '" + folderPath + "' does not include 'Fenvato.Smartpoint.App.exe'");
                }
            }

            return smartpointDirectories;
        }

        private static bool IsInsideFolder(string path, string baseFolder)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
                {
                    return false;
                }

                var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // Folders between the base and the path must not be junctions or links.
                for (var dir = Path.GetDirectoryName(fullPath); dir != null && dir.Length >= fullBase.Length; dir = Path.GetDirectoryName(dir))
                {
                    if (Directory.Exists(dir) && (File.GetAttributes(dir) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns &lt;profile&gt;\AppData\Roaming\Fenvato.Preview\Fenvato.Smartpoint for every
        /// profile folder when IsSmartpointPreview is true, and an empty list otherwise. Existence
        /// is not checked here; RemoveFoldersAndFiles skips missing paths.
        /// </summary>
        private static IList<string> GetSmartpointUserRoamingPaths(string usersRootFolder, Session session)
        {
            var smartpointDirectories = new List<string>();
            var isSmartpointPreview = IsSmartpointPreview(session);

            if (isSmartpointPreview)
            {
                session.Log("Starting checking all the user settings");

                foreach (var userPathFolder in Directory.GetDirectories(usersRootFolder))
                {
                    smartpointDirectories.Add(Path.Combine(
                           userPathFolder,
                           "AppData",
                           "Roaming",
                           "Fenvato.Preview",
                           "Fenvato.Smartpoint"));
                }
            }

            return smartpointDirectories;
        }

        /// <summary>
        /// Reads ProfilesDirectory from the ProfileList key in HKLM. Registry.GetValue gives null
        /// when the key is missing and the string.Empty default when only the value is missing. A
        /// registry error or a non-string value is logged and sent to telemetry, and null is
        /// returned.
        /// </summary>
        internal static string GetUsersFolderPath(Session session)
        {
            session.Log("Reading the users mapped folder");

            string folderPath = null;

            try
            {
                folderPath = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList", "ProfilesDirectory", string.Empty);
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log(string.Format("Exception reading the registry: {0}", ex.Message));
            }

            return folderPath;
        }

        /// <summary>
        /// Always returns true. A path that does not exist is skipped, and any exception from
        /// DeleteDirectory propagates to the calling action.
        /// </summary>
        private static bool RemoveFoldersAndFiles(string path, Session session)
        {
            session.Log("Attempting to remove all folder and files in directory recursively");

            if (Directory.Exists(path))
            {
                DeleteDirectory(path, recursive: true, session: session);
                session.Log("Folder deleted: " + path);
            }

            return true;
        }

        /// <summary>
        /// A reparse point (junction or symbolic link) at any level is removed as a link, so its
        /// target's contents are never enumerated or deleted. Otherwise subfolders go first, then
        /// files, then the folder itself. Per-file failures are only logged and sent to telemetry,
        /// but a file left behind makes the final non-recursive Directory.Delete throw, which ends
        /// the whole walk.
        /// </summary>
        private static void DeleteDirectory(string dirPath, bool recursive, Session session)
        {
            if ((File.GetAttributes(dirPath) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
            {
                session.Log("Removing link without its target: " + dirPath);
                Directory.Delete(dirPath);
                return;
            }

            if (recursive)
            {
                foreach (var subDirPath in Directory.GetDirectories(dirPath))
                {
                    DeleteDirectory(subDirPath, recursive, session);
                }
            }

            foreach (var file in Directory.GetFiles(dirPath))
            {
                try
                {
                    var attributes = File.GetAttributes(file);

                    // A read-only file would make File.Delete fail, so only that flag is cleared
                    // and the other attributes are kept.
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        session.Log("Detected ReadOnly file " + file);
                        attributes = attributes & ~FileAttributes.ReadOnly;
                        File.SetAttributes(file, attributes);
                        session.Log("ReadOnly attribute removed from file: " + file);
                    }

                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                    session.Log("Could not delete file: " + file + ex);
                }
            }

            Directory.Delete(dirPath);
        }

        /// <summary>
        /// bool.TryParse accepts True or False in any case; an empty or other value leaves false.
        /// An error reading the property is logged and also yields false.
        /// </summary>
        private static bool IsSmartpointPreview(Session session)
        {
            bool isSmartpointPreview = false;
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
        /// True for OS versions 5.0 to 5.2. An exception counts as not XP, which selects the
        /// AppData\Roaming layout.
        /// </summary>
        private static bool IsWinXP(Session session)
        {
            try
            {
                session.Log("Checking whether the OS is Windows XP or not...");
                var osInfo = Environment.OSVersion;
                return osInfo.Version.Major == 5 && osInfo.Version.Minor < 3;
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error while retrieving OS! " + ex.Message);
            }

            return false;
        }
    }
}
