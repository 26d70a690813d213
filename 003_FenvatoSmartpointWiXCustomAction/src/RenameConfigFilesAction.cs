/*
 * Custom actions that set aside and restore .config files in the installation folder named by the
 * LOCATION entry of CustomActionData. RenameAllConfigFiles renames each config file that
 * ConfigurationHelper reports as holding user settings from X.config to X.Preview.config.
 * RestoreAllRenamedFiles renames such files back, but only when the UNINSTALL entry is True. Both
 * go through RenamePreviewConfigFiles, log any error and always return Success.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Linq;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class RenameConfigFilesAction
    {
        [CustomAction]
        public static ActionResult RenameAllConfigFiles(Session session)
        {

            session.Log("Getting the install Location folder");

            var installationFolder = session.CustomActionData["LOCATION"];

            session.Log("Trying to list all the .config files in the installation folder {0}", installationFolder);

            // Lists only top-level files, lazily, so Any() and the foreach each enumerate the
            // folder again. Each yielded path already starts with installationFolder. When that
            // folder is absolute, Path.Combine(installationFolder, configFile) below resolves to
            // configFile itself.
            var configFiles = Directory.EnumerateFiles(installationFolder).Where(f => f.EndsWith(".config"));

            session.Log("Trying to loop into the config files list");

            try
            {
                if (configFiles.Any())
                {
                    foreach (var configFile in configFiles)
                    {
                        if (ConfigurationHelper.HasUserSettings(ConfigurationHelper.GetConfigurationFile(Path.Combine(installationFolder, configFile), configFile, session), session, configFile))
                        {
                            session.Log("Trying to rename the config file with user settings");

                            // Make sure we do not rename Preview to Preview.Preview
                            if (!configFile.EndsWith(".Preview.config"))
                            {
                                // Example: C:\App\Tool.exe.config becomes
                                // C:\App\Tool.exe.Preview.config.
                                RenamePreviewConfigFiles(installationFolder, configFile, session, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error while trying to loop into the config files list {0}", ex.Message);
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RestoreAllRenamedFiles(Session session)
        {

            session.Log("Getting the install Location folder");

            var installationFolder = session.CustomActionData["LOCATION"];

            var rename = session.CustomActionData["UNINSTALL"];

            session.Log("Getting rename value: {0}", rename);

            // The comparison is ordinal and case-sensitive, so any other value, including an empty
            // one, skips the restore.
            if (rename == "True")
            {

                session.Log("Trying to list all the .Preview.config files in the installation folder {0}", installationFolder);

                var configFiles = Directory.EnumerateFiles(installationFolder).Where(f => f.EndsWith(".Preview.config"));

                session.Log("Trying to loop into the config files list");

                try
                {
                    if (configFiles.Any())
                    {
                        foreach (var configFile in configFiles)
                        {
                            if (ConfigurationHelper.HasUserSettings(ConfigurationHelper.GetConfigurationFile(Path.Combine(installationFolder, configFile), configFile, session), session, configFile))
                            {
                                session.Log("Trying to rename the config file with user settings");

                                RenamePreviewConfigFiles(installationFolder, configFile, session, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                    session.Log("Error while trying to loop into the config files list {0}", ex.Message);
                }
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Moves the file to its renamed counterpart and returns true. Returns false when the
        /// source is missing or the move throws, for example because the target name already
        /// exists; that error is logged and sent to telemetry.
        /// </summary>
        private static bool RenamePreviewConfigFiles(string filePath, string fileName, Session session, bool renameToPreview)
        {

            var result = false;
            try
            {
                if (File.Exists(Path.Combine(filePath, fileName)))
                {
                    FileInfo info = new FileInfo(Path.Combine(filePath, fileName));

                    File.Move(info.FullName, renameToPreview ? info.FullName.Replace(".config", ".Preview.config") : info.FullName.Replace(".Preview.config", ".config"));

                    result = true;
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error while trying to rename {0} {1} ", filePath, ex.Message);
            }

            return result;

        }
    }
}
