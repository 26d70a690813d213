/*
 * Reads the machine uninstall registry and keeps entries whose DisplayName equals AppName exactly
 * and that have a QuietUninstallString. It then compares their DisplayVersion values with the
 * version being installed. IsCleanMandatory only reports whether any other version is present,
 * while CleanOlderInstalls runs each such entry's quiet uninstall command through cmd.exe, one
 * after another. The private helpers catch their own exceptions and report them through Log, so a
 * failure yields an empty or partial result rather than an exception.
 */
namespace Fenvato.Smartpoint.WiX.CustomActions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Microsoft.Deployment.WindowsInstaller;
    using Microsoft.Win32;

    /// <summary>
    /// Finds "Fenvato Smartpoint Pro" entries in the machine uninstall registry and runs their
    /// quiet uninstall command for every version other than the one being installed.
    /// </summary>
    public class RegistryHelper
    {
        private const string AppName = "Fenvato Smartpoint Pro";
        private const string InstallerRegLoc64 = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        private const string InstallerRegLoc32 = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        private Session session;
        /// <summary>
        /// A null or malformed version string, such as one with a single component, makes the
        /// Version constructor throw here, outside any catch.
        /// </summary>
        public RegistryHelper(string actualversion, Session session)
        {
            this.session = session;
            ActualVersion = new Version(actualversion);
        }

        public Version ActualVersion { get; set; }

        public bool IsCleanMandatory()
        {
            bool mandatory = false;

            try
            {
                var versions = GetInstalledVersions();

                // Example: ActualVersion 5.1.0 with registered versions 5.0.2 and 5.1.0 gives
                // true; with only 5.1.0, or none at all, it gives false.
                mandatory = versions.Any(ver => !ver.Equals(ActualVersion));

            }
            catch (Exception ex)
            {
                Log(ex.Message, true);
            }

            return mandatory;
            
        }


        public bool CleanOlderInstalls()
        {
            // Starts true; errors logged inside the called helpers do not change it, and only an
            // exception that reaches this catch does.
            bool result = true;
            var oldVersions = new List<string>();
            try
            {
                var versions = GetInstalledVersions();
                foreach (var ver in versions)
                {
                    // Version overloads != to compare by value. The strings collected here come
                    // from Version.ToString and must later equal DisplayVersion exactly, so a
                    // registry value written as 05.0.2 is counted here but not matched there.
                    if (ver != ActualVersion)
                    {
                        oldVersions.Add(ver.ToString());
                    }
                }

                if (oldVersions.Any())
                {
                    RemoveOldRegistryEntries(oldVersions.ToArray());
                }
            }
            catch (Exception ex)
            {
                result = false;
                Log(ex.Message, true);
            }


            return result;
        }

        private string GetRegistryLocation()
        {
            // PROCESSOR_ARCHITEW6432 is set only when a 32-bit process runs on 64-bit Windows; in
            // that case the WOW6432Node view is read, otherwise the plain Uninstall key.
            string registry = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
            return string.IsNullOrEmpty(registry) ? InstallerRegLoc32 : InstallerRegLoc64;
        }

        private RegistryKey[] GetAppRegistryEntries()
        {
            List<RegistryKey> result = new List<RegistryKey>();
            try
            {
                RegistryKey appEntries = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetRegistryLocation());
                string[] subkeys = appEntries.GetSubKeyNames();
                foreach (string sk in subkeys)
                {
                    RegistryKey app = appEntries.OpenSubKey(sk);
                    string displayName = (string)app.GetValue("DisplayName");
                    string quietUninstallString = (string)app.GetValue("QuietUninstallString");

                    // The display name must match in full and with the same case. Entries without
                    // a quiet uninstall command are skipped, because RemoveOldRegistryEntries
                    // would have nothing to run for them.
                    if (!string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(quietUninstallString) && displayName.Equals(AppName))
                        result.Add(appEntries.OpenSubKey(sk));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, true);
            }
            return result.ToArray();
        }

        private void RemoveOldRegistryEntries(string[] versions)
        {
            try
            {
                RegistryKey[] appsEntries = GetAppRegistryEntries();

                foreach (RegistryKey app in appsEntries)
                {
                    string displayVersion = (string)app.GetValue("DisplayVersion");
                    string displayName = (string)app.GetValue("DisplayName");
                    string quietUninstallString = (string)app.GetValue("QuietUninstallString");

                    if (!string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(quietUninstallString) && displayName.Equals(AppName) && versions.Contains(displayVersion))
                        ExecuteCMDCommand(quietUninstallString);
                }

            }
            catch (Exception ex)
            {
                Log(ex.Message, true);
            }
        }

        private Version[] GetInstalledVersions()
        {
            List<Version> installedVersions = new List<Version>();
            try
            {
                RegistryKey[] appsEntries = GetAppRegistryEntries();

                foreach (RegistryKey app in appsEntries)
                {
                    // An entry with a missing or unparsable DisplayVersion throws here and ends
                    // the loop, so versions read after it are left out; repeated versions are kept
                    // only once.
                    Version version = new Version((string)app.GetValue("DisplayVersion"));
                    if (!installedVersions.Contains(version))
                    {
                        installedVersions.Add(version);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, true);
            }

            return installedVersions.ToArray();
        }

        private void ExecuteCMDCommand(string command)
        {
            try
            {
                Process executeCommandProcess = new Process();
                // Running through cmd.exe /C lets the shell split a stored command line that holds
                // a quoted path plus switches; the window stays hidden.
                ProcessStartInfo executeCommandProcessInfo = new ProcessStartInfo()
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Arguments = "/C " + command
                };
                executeCommandProcess.StartInfo = executeCommandProcessInfo;
                executeCommandProcess.Start();
                // Blocks until each uninstall finishes, so old versions are removed one at a time
                // and CleanOlderInstalls returns only after all of them.
                executeCommandProcess.WaitForExit();

            }
            catch (Exception ex)
            {
                Log(ex.Message, true);
            }
        }

        private void Log(string message, bool isError)
        {

            Record record = new Record();
            record.FormatString = string.Format(message);
            InstallMessage messageType = isError ? InstallMessage.Error : InstallMessage.Info;
            // Sends the text as an installer message of type Error or Info, rather than only
            // writing it to the log.
            session.Message(messageType, record);
        }
    }
}
