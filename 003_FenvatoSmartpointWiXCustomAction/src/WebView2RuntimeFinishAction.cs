/*
 * Custom action that runs the runtime installer at EXE_PATH silently and waits for it to finish.
 * It then sends a telemetry event with the exit code, timings and version. An exit code of 0 means
 * Success; any other code, or any exception, means Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public static class WebView2RuntimeFinishAction
    {
        [CustomAction]
        public static ActionResult InstallWebView2(Session session)
        {
            DateTime startDate = DateTime.Now;
            
            try
            {
                var fileName = session.CustomActionData["EXE_PATH"];
                var version = session.CustomActionData["ProductVersion"];

                // UseShellExecute false with CreateNoWindow true starts the installer directly,
                // with no console window.
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = "/silent /install",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                process.Start();
                process.WaitForExit();

                // The end time is formatted with the invariant culture, so the text does not
                // change with the machine's regional settings.
                var endDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

                session.Log($"{process.ExitCode} WebView2 Runtime install successfully");

                var log = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "Category", process.ExitCode == 0 ? "WebView2 Runtime Install Successful" : "WebView2 Runtime Install Fail" },
                    { "Status", process.ExitCode },
                    { "DownLoad Duration", DateTime.Now.Subtract(startDate).Duration() },
                    { "Start Time", startDate.ToLongDateString() },
                    { "End Time", endDate },
                    { "Message", process.ExitCode == 0 ? "WebView2 Runtime install successfully" : "WebView2 Runtime fails to install"},
                    { "Version", session.CustomActionData["ProductVersion"] }
                };

                session.Log("WebView2 Runtime action {0}:", process.ExitCode);

                // ORs TLS 1.1 and 1.2 into the protocols already enabled, before the telemetry is
                // sent over the network.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ApplicationInsightsHelper.SendEvent(log, "Smartpoint Installation");

                return process.ExitCode == 0 ? ActionResult.Success : ActionResult.Failure;
            }
            catch (Exception ex)
            {
                session.Log("Error running WebView2 installer: " + ex.Message);
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex.InnerException);
                
                return ActionResult.Failure;
            }
        }
    }
}
