using System;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Closes the running Smartpoint programs so their files can be removed.
    /// </summary>
    public static class CloseApplicationsAction
    {
        private static readonly string[] ProcessNames =
        {
            "Fenvato.Smartpoint.App", "Fenvato.Smartpoint.Startup", "Fenvato.SmartPointSplashMessage", "Fenvato.Smartpoint.PipeClient"
        };

        /// <summary>
        /// Asks each program to close and kills it when it has not closed within five seconds; a program
        /// that cannot be closed is logged and left running.
        /// </summary>
        public static void CloseApplications(Session session)
        {
            foreach (var processName in ProcessNames)
            {
                foreach (var process in Process.GetProcessesByName(processName))
                {
                    try
                    {
                        session.Log("Closing {0} ({1})", processName, process.Id);
                        if (!process.CloseMainWindow() || !process.WaitForExit(5000))
                        {
                            process.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        session.Log("Could not close {0} ({1}): {2}", processName, process.Id, ex.Message);
                    }
                }
            }
        }
    }
}
