/*
 * Removes shortcuts whose target file name is viewpoint.exe, and deletes a fixed application
 * folder from the all-users Start Menu programs folder. The Find methods scan the all-users
 * programs folder, the user desktop folders and the Quick Launch folders, adding each matching
 * .lnk path to the static viewPointShortcuts list. DeleteShortcuts then deletes every collected
 * path. Errors while scanning a folder or deleting one shortcut are logged and skipped. Any other
 * exception makes the action return Failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public static class RemoveAllGalileoDesktopReferencesAction
    {

        private static string vbScriptFileName = @"UnpinShortcuts.vbs";
        private static string viewpointFileName = @"viewpoint.exe";

        private static string vbScriptFile;
        private static string viewpointAppPath;

        /// <summary>
        /// The API fills the caller's StringBuilder with the folder path. If the buffer stays
        /// empty, the later Directory.Exists checks are false and the methods only log.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, CSIDL nFolder, bool fCreate);

        /// <summary>
        /// Removes all the Galileo Desktop references in Microsoft Windows Start Menu, Desktop and Taskbar
        /// </summary>
        [CustomAction]      
        public static ActionResult RemoveAllGalileoDesktopReferences(Session session)
        {

            // Scanning and per-shortcut deletion catch their own errors. Exceptions that reach
            // here come from the Start Menu lookup, the user path lookup in FindShortCuts, or the
            // recursive folder delete, and they turn the result into Failure.
            ActionResult result = ActionResult.Success;
            vbScriptFile = Path.GetTempPath() + vbScriptFileName;         
          
            session.Log("Start removing all Galileo Desktop references");

            try
            {
                // All shortcuts are collected before anything is deleted. The folder delete runs
                // before DeleteShortcuts, so collected links inside that folder may already be
                // gone. File.Delete does not throw for a missing file.
                FindGalileoShortcutsInStartMenu(session);
                FindGalileoShortcutsInDesktop(session);
                FindGalileoPinnedShortcutsInXPTaskBar(session);
                DeleteGalileoFolderInStartMenu(session);
                DeleteShortcuts(session);
            }
            catch (Exception e)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(e);
                session.Log("Error while trying to remove all the Galileo Desktop references {0}", e.Message);                
                result = ActionResult.Failure;
            }

            return result;
        }

        /// <summary>
        /// This list is static, so it is shared between the find and delete steps and lasts for the
        /// life of the process.
        /// </summary>
        private static List<string> viewPointShortcuts = new List<string>();
       
        private static void FindGalileoShortcutsInStartMenu(Session session)
        {
            StringBuilder commonStartMenuPath = new StringBuilder(255);
                      
            SHGetSpecialFolderPath(IntPtr.Zero, commonStartMenuPath, CSIDL.COMMON_PROGRAMS, false);       
            session.Log(@"All Users Start Menu is in {0}", commonStartMenuPath.ToString());

            if (System.IO.Directory.Exists(commonStartMenuPath.ToString()))
            {
                // Directory.GetFiles without recursion scans only the top level of the programs
                // folder, so links in its subfolders are not collected.
                GetAllViewPointShortcutsFromPath(session, commonStartMenuPath.ToString());
            }
            else
            {
                session.Log(@"All Users Start Menu folder '{0}' doesn't exists", commonStartMenuPath.ToString());
            }
            
        }

        private static void FindGalileoShortcutsInDesktop(Session session)
        {
            string desktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            FindShortCuts(session, desktopFolder);
        }

        private static void FindGalileoPinnedShortcutsInXPTaskBar(Session session)
        {            
            // The Quick Launch path is built from the current user's roaming AppData folder.
            // FindShortCuts then expands it to the matching paths for other users.
            string quickLaunchFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Internet Explorer\Quick Launch";
            FindShortCuts(session, quickLaunchFolder);
        }



        private static void FindShortCuts(Session session,  string currentFolder)
        {
            var baseDirectory = string.Empty;
            var targetDirectory = string.Empty;
            // The install user's name and the folder are passed to
            // CustomActionHelper.GetWindowsUsersPaths. Each path it returns is scanned, and its
            // base and target directory outputs are not used here.
            string installingUserName = session.CustomActionData["USERNAME"];

            if (Directory.Exists(currentFolder))
            {
                List<string> visibleUserPaths = CustomActionHelper.GetWindowsUsersPaths(session, installingUserName, currentFolder,
                    string.Empty, out baseDirectory, out targetDirectory);

                foreach (string path in visibleUserPaths)
                {
                    GetAllViewPointShortcutsFromPath(session, path);
                }
            }
        }

        private static void GetAllViewPointShortcutsFromPath(Session session, string matchedDirectory)
        {
            try
            {
                string[] shortcuts = System.IO.Directory.GetFiles(matchedDirectory);

                foreach (string shortcut in shortcuts)
                {
                    // The extension is compared in upper case, so .lnk and .LNK both match.
                    if (Path.GetExtension(shortcut).ToUpper().Equals(".LNK"))
                    {
                        IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                        // Each link is loaded through the WSH shortcut object to read its target.
                        // The target's file name is compared case-insensitively, so
                        // C:\X\ViewPoint.exe matches. An empty target gives an empty file name and
                        // does not match.
                        string shortcutTarget = ((IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcut)).TargetPath;
                        if (Path.GetFileName(shortcutTarget).ToUpper().Equals(viewpointFileName.ToUpper()))
                        {
                            viewPointShortcuts.Add(shortcut);
                            session.Log(string.Format(@"Found shortcut in : {0}", shortcut));
                        }                       
                    }
                }
            }
            catch (Exception e)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(e);
                session.Log(string.Format(@"An error has ocurred when getting all viewpoint shortcuts from '{0}': {1}", matchedDirectory, e.Message));
            }            
        }

        private static void DeleteGalileoFolderInStartMenu(Session session)
        {
            StringBuilder commonStartMenuPath = new StringBuilder(255);
            
            SHGetSpecialFolderPath(IntPtr.Zero, commonStartMenuPath, CSIDL.COMMON_PROGRAMS, false);     

            string galileoDesktopStartMenuFolderPath = Path.Combine(commonStartMenuPath.ToString(), @"Galileo Desktop");

            if (System.IO.Directory.Exists(galileoDesktopStartMenuFolderPath))
            {
                session.Log(@"Deleting Galileo desktop start menu folder '{0}'", galileoDesktopStartMenuFolderPath);                

                // The folder and everything in it are deleted recursively. An exception here is
                // not caught locally and fails the whole action.
                System.IO.Directory.Delete(galileoDesktopStartMenuFolderPath, true);
                session.Log(@"Deleted Galileo desktop start menu folder '{0}'", galileoDesktopStartMenuFolderPath);
            }
            else
            {
                session.Log(@"Galileo Desktop start menu folder '{0}' doesn't exists", galileoDesktopStartMenuFolderPath);
            }
        }

        private static void DeleteShortcuts(Session session)
        {
            // These are declared outside the loop so the catch block can log the shortcut that
            // failed.
            string directory = string.Empty, shortcut = string.Empty;

            foreach (string lnk in RemoveAllGalileoDesktopReferencesAction.viewPointShortcuts)
            {
                try
                {
                    directory = Path.GetDirectoryName(lnk);
                    shortcut = Path.GetFileName(lnk);

                    session.Log(@"Deleting Galileo desktop shortcut '{0}' in '{1}'", shortcut, directory);

                    File.Delete(lnk);
                    session.Log(@"Deleted Galileo desktop shortcut '{0}' in '{1}'", shortcut, directory);
                }
                catch (Exception e)
                {
                    ApplicationInsightsHelper.CaptureExceptionTelemetryData(e);
                    session.Log(@"Error trying to delete shorcut '{0}' in '{1}' : {2}", shortcut, directory, e.Message);                                        
                }
            }
        }

  

        /// <summary>
        /// Only the one CSIDL value used by this class is defined. 0x0017 selects the all-users
        /// Start Menu programs folder.
        /// </summary>
        enum CSIDL
        {
            COMMON_PROGRAMS = 0x0017,
        }
    }
}
