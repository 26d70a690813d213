/*
 * Ends each running process whose main window title, trimmed and upper-cased, contains SETUP BAT
 * PROCESS, logging each one. It returns Success even if the scan fails.
 */
namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using System;
    using System.Diagnostics;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// Kill bat file process.
    /// </summary>
    public class SetupBatFileAction
    {
        /// <summary>
        /// Kill bat file process.
        /// </summary>
        /// <param name="session">Msi Session.</param>
        /// <returns>ActionResult.Success.</returns>
        [CustomAction]
        public static ActionResult KillSetupBatProcess(Session session)
        {
            session.Log("Kill setup bat process started...");

            try
            {
                var processes = Process.GetProcesses();
                foreach (var process in processes)
                {
                    // Processes without a window have an empty title and are passed over; Contains
                    // matches the phrase anywhere in the title.
                    if (!string.IsNullOrEmpty(process.MainWindowTitle) && process.MainWindowTitle.Trim().ToUpper().Contains("SETUP BAT PROCESS"))
                    {
                        session.Log($"Killing process: {process.ProcessName} ID: {process.Id} Window title: {process.MainWindowTitle}");
                        // Kill does not wait for the process to exit. An exception from any
                        // process ends the whole scan at the catch below.
                        process.Kill();
                        session.Log("Process killed");
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error during Kill setup bat process." + ex.Message);
            }

            session.Log("Kill setup bat process finished.");
            return ActionResult.Success;
        }
    }
}
