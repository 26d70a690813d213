/*
 * Copies the installer's own log file, whose path the session exposes as MsiLogFileLocation, to a
 * fixed installation.log under the user's roaming application data folder, replacing any earlier
 * copy. Every failure is logged and sent to telemetry, and the action still returns Success, so a
 * failed copy never fails the install.
 */
namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using System;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// Copy log file action.
    /// </summary>
    public class CopyLogFileAction
    {
        /// <summary>
        /// Copies log file to fenvato folder in appdata.
        /// </summary>
        /// <param name="session">Msi Session.</param>
        /// <returns>ActionResult.Success.</returns>
        [CustomAction]
        public static ActionResult CopyLog(Session session)
        {
            session.Log("Copying installation log file.");
            string logFileLocation = null;
            string copyFileLocation = null;

            try
            {
                // MsiLogFileLocation is provided in the wix file by standard action.
                logFileLocation = session["MsiLogFileLocation"];

                session.Log($"Installation log path (MsiLogFileLocation) is: '{logFileLocation}'");

                copyFileLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Fenvato\Smartpoint\Logs\installation.log");

                session.Log($"Copying installation log file from '{logFileLocation}' to '{copyFileLocation}'");

                // File.Copy with overwrite fails on a read-only target, so that attribute is
                // cleared from any earlier copy first.
                CustomActionHelper.RemoveReadonlyAttribute(copyFileLocation);

                // The Logs folder is not created here; if it or the source path is missing, the
                // copy throws and is caught below.
                File.Copy(logFileLocation, copyFileLocation, true);
                session.Log($"Installation log copied from {logFileLocation} to {copyFileLocation}.");
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log($"Error while copying installation log from '{logFileLocation}' to '{copyFileLocation}'. Error: {ex}");
            }

            return ActionResult.Success;
        }
    }
}
