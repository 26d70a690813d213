using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Finds the Windows users' folders and changes the Smartpoint settings kept in them.
    /// </summary>
    public static class CustomActionHelper
    {
        /// <summary>
        /// Sets the setting in the Smartpoint user.config under the roaming Fenvato folder, only when that
        /// file already holds the setting. Returns whether the file was changed and saved.
        /// </summary>
        public static bool SetBooleanIfExistsUserSetting(string fenvatoPath, string name, string value, Session session)
        {
            var folder = Path.Combine(fenvatoPath, "Fenvato.Smartpoint.Enterprise");
            var configFile = ConfigurationHelper.GetConfigurationFile(folder, "user.config", session);

            if (ConfigurationHelper.GetSettingValue(configFile, name, session) == null)
            {
                return false;
            }

            UpdateConfigFile(name, value, session, configFile, "user.config");
            return ConfigurationHelper.SaveConfigFile(folder, "user.config", configFile, session);
        }

        public static void RemoveReadonlyAttribute(string file)
        {
            if (File.Exists(file))
            {
                File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// currentFolder is "&lt;profiles&gt;\&lt;userName&gt;\&lt;target&gt;": returns "&lt;profile&gt;\&lt;target&gt;" + relativePath
        /// for every profile where it exists. When userName is not in currentFolder, only currentFolder is looked at.
        /// </summary>
        public static List<string> GetWindowsUsersPaths(Session session, string userName, string currentFolder, string relativePath, out string baseDirectory, out string targetDirectory)
        {
            var userFolder = currentFolder;
            while (userFolder != null && !string.Equals(Path.GetFileName(userFolder), userName, StringComparison.OrdinalIgnoreCase))
            {
                userFolder = Path.GetDirectoryName(userFolder);
            }

            baseDirectory = userFolder == null ? string.Empty : Path.GetDirectoryName(userFolder);
            targetDirectory = userFolder == null ? string.Empty : currentFolder.Substring(userFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            session.Log("Users folder: '{0}', folder inside each user: '{1}'", baseDirectory, targetDirectory);

            var target = targetDirectory;
            var candidates = userFolder == null
                ? new[] { currentFolder + relativePath }
                : Directory.GetDirectories(baseDirectory).Select(profile => Path.Combine(profile, target) + relativePath);

            return candidates.Where(path => File.Exists(path) || Directory.Exists(path)).ToList();
        }

        public static string GetUsersFolderPath(Session session)
        {
            return RemoveAllUserInstancesAction.GetUsersFolderPath(session);
        }

        /// <summary>
        /// The roaming Fenvato folder of every user profile that has one.
        /// </summary>
        public static IEnumerable<string> GetFenvatoRoamingPaths(string usersFolder, Session session)
        {
            var paths = Directory.GetDirectories(usersFolder)
                .Select(profile => Path.Combine(profile, "AppData", "Roaming", "Fenvato"))
                .Where(Directory.Exists)
                .ToList();
            session.Log("Fenvato roaming folders: {0}", string.Join(", ", paths));
            return paths;
        }

        /// <summary>
        /// Sets the value of the named userSettings setting in the loaded config; a config without it is left as is.
        /// </summary>
        public static void UpdateConfigFile(string name, string value, Session session, XDocument configFile, string fileName)
        {
            var setting = configFile.Descendants("userSettings").Descendants("setting")
                .FirstOrDefault(element => (string)element.Attribute("name") == name);

            if (setting == null)
            {
                session.Log("Setting {0} not found in {1}", name, fileName);
                return;
            }

            setting.SetElementValue("value", value);
            session.Log("Setting {0} set to '{1}' in {2}", name, value, fileName);
        }
    }
}
