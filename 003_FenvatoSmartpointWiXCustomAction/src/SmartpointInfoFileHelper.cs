/*
 * Writes the InstallationData.xml file that describes a Smartpoint installation, plus a preview
 * marker file for preview installers. All the work happens in the constructor. It ensures the
 * folder exists, replaces any existing InstallationData.xml with an empty file, and builds the XML
 * through PopulateFile from CustomActionData values and fixed paths. The XML is saved only when
 * building succeeded. The session field lets PopulateFile read CustomActionData and log.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class SmartpointInfoFileHelper
    {
        private readonly Session session;

        public SmartpointInfoFileHelper(string path, Session session)
        {
            this.session = session;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string filePath = Path.Combine(path, "InstallationData.xml");

            if (File.Exists(filePath))
            {
                session.Log("File already exists");
                File.Delete(filePath);
            }

            session.Log("Disposing {0}", filePath);

            // This file stays empty if PopulateFile fails, because the save below is then skipped.
            // The old content of an existing file is never kept.
            File.Create(filePath).Dispose();

            var xdoc = new XDocument();

            session.Log("Checking whether the installer is Preview or not");

            bool isPreviewInstaller = false;

            // Any ISPREVIEW value other than True or False in any case, including an empty one,
            // means not preview.
            bool.TryParse(session.CustomActionData["ISPREVIEW"], out isPreviewInstaller);

            session.Log("Is Preview? {0}", isPreviewInstaller);

            session.Log("Attempting to populate the file");

            if(PopulateFile(xdoc, path, isPreviewInstaller))
            {
                session.Log("File populated successfully");

                xdoc.Save(filePath);

                session.Log("{0} saved to disk successfully", filePath);
            }

            if (isPreviewInstaller)
            {
                session.Log("Attempting to create IsPreview file");
                CreateIsPreviewFile(path);
                session.Log("IsPreview file created successfully");
            }
        }

        /// <summary>
        /// Writes Fenvato.Smartpoint.InstallInfo containing 1 and a line break. Any previous copy
        /// is deleted first, so the file is always freshly written.
        /// </summary>
        private void CreateIsPreviewFile(string folder)
        {
            var filePath = Path.Combine(folder, "Fenvato.Smartpoint.InstallInfo");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if (!File.Exists(filePath))
            {
                using (StreamWriter sw = File.CreateText(filePath))
                {
                    sw.WriteLine("1");
                }
            }
        }

        /// <summary>
        /// Same version test as RemoveAllUserInstancesAction.IsWinXP (OS 5.0 to 5.2), but without
        /// exception handling.
        /// </summary>
        private bool IsWinXP()
        {
            var osInfo = Environment.OSVersion;
            return osInfo.Version.Major == 5 && osInfo.Version.Minor < 3;
        }

        /// <summary>
        /// Builds one InstallationData root with one element per setting, each storing its text in
        /// a value attribute. User and program data paths keep the literal, unexpanded %APPDATA%
        /// and %PROGRAMDATA% tokens. On XP only, the updates cache uses the expanded common
        /// application data folder. The root is added to xdoc last, so an exception leaves xdoc
        /// empty and returns false, and the caller skips saving.
        /// </summary>
        private bool PopulateFile(XDocument xdoc, string installPath, bool isPreviewInstaller)
        {
            try
            {
                var xinstallationData = new XElement("InstallationData");
                var userFolder = Path.Combine("%APPDATA%", isPreviewInstaller ? "Fenvato.Preview" : "Fenvato", "Smartpoint");
                var programDataFolder = Path.Combine("%PROGRAMDATA%", "Fenvato", "Smartpoint");
                // Example off XP: %PROGRAMDATA%\Fenvato\Smartpoint\UpdatesCache, which gives
                // CoreCacheDir %PROGRAMDATA%\Fenvato\Smartpoint\UpdatesCache\Core\.
                var updatesCacheFolder = Path.Combine(IsWinXP() ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fenvato", "Smartpoint") : programDataFolder, "UpdatesCache");
                // The trailing separator marks these entries as directories, for example
                // "%APPDATA%\Fenvato\Smartpoint\Core\".
                var coreDir = Path.Combine(userFolder, "Core\\");
                var pluginsDir = Path.Combine(userFolder, "Custom\\");
                var coreCacheDir = Path.Combine(updatesCacheFolder, "Core\\");
                var pluginsCacheDir = Path.Combine(updatesCacheFolder, "Custom\\");
                var bootstrapperPath = Path.Combine(installPath, "Fenvato.Smartpoint.Startup.exe");
                var updaterPath = Path.Combine(installPath, "Fenvato.Marketplace.Updater.exe");
                var executablePath = Path.Combine(coreDir, "Fenvato.Smartpoint.App.exe");

                xinstallationData.Add(new XElement("ProductId", new XAttribute("value", "16e9f01f-2f6d-4795-b101-8bf6849fba5d")));
                // Version and InstallVersion both take VERSIONNUMBER, and PreviousVersion is left
                // empty.
                xinstallationData.Add(new XElement("Version", new XAttribute("value", session.CustomActionData["VERSIONNUMBER"])));
                xinstallationData.Add(new XElement("PreviousVersion", new XAttribute("value", String.Empty)));
                xinstallationData.Add(new XElement("InstallVersion", new XAttribute("value", session.CustomActionData["VERSIONNUMBER"])));
                xinstallationData.Add(new XElement("InstallDate", new XAttribute("value", DateTime.Now.ToString("g", CultureInfo.InvariantCulture))));
                xinstallationData.Add(new XElement("InstallUser", new XAttribute("value", session.CustomActionData["USER"])));
                xinstallationData.Add(new XElement("InstallDir", new XAttribute("value", installPath)));
                xinstallationData.Add(new XElement("SmartpointDir", new XAttribute("value", installPath)));
                xinstallationData.Add(new XElement("Bootstrapper", new XAttribute("value", bootstrapperPath)));
                xinstallationData.Add(new XElement("Updater", new XAttribute("value", updaterPath)));
                xinstallationData.Add(new XElement("Executable", new XAttribute("value", executablePath)));
                // When RemoveAllUserInstancesAction reads a CoreDir written this way, the
                // unexpanded value is not a rooted path, so IsInsideFolder rejects it.
                xinstallationData.Add(new XElement("CoreDir", new XAttribute("value", coreDir)));
                xinstallationData.Add(new XElement("CoreCacheDir", new XAttribute("value", coreCacheDir)));
                xinstallationData.Add(new XElement("PluginsDir", new XAttribute("value", pluginsDir)));
                xinstallationData.Add(new XElement("PluginsCacheDir", new XAttribute("value", pluginsCacheDir)));
                xinstallationData.Add(new XElement("NewVersionHasBeenUpdated", new XAttribute("value", "false")));
                xinstallationData.Add(new XElement("ProductName", new XAttribute("value", "Smartpoint")));
                xinstallationData.Add(new XElement("IsSmartpointProInstallation", new XAttribute("value", "false")));
                xdoc.Add(xinstallationData);
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error editing smartpoint info file: " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
