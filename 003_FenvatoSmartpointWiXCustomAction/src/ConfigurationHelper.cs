using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.IO;
using System.Xml.Serialization;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Static class to handle manipulation of configuration files
    /// </summary>
    public static class ConfigurationHelper
    {
        /// <summary>
        /// Retrieves an existing configuration file based on both path and filename arguments
        /// </summary>
        /// <param name="path">Location where the target configuration file is planned to be located</param>
        /// <param name="fileName">Name of the target configuration file</param>
        /// <param name="session">Msi Installer session object</param>
        /// <returns>An XDocument representation of the existen configuration file</returns>
        public static XDocument GetConfigurationFile(string path, string fileName, Session session)
        {
            // Returns null when the file is missing, unreadable or not valid XML; callers must
            // handle null.
            string configFilePath = Path.Combine(path, fileName);

            try
            {
                session.Log("..loading config file '{0}'", configFilePath);

                if (File.Exists(configFilePath))
                {
                    XDocument configFile = null;

                    // Load the XML file
                    try
                    {
                        configFile = XDocument.Load(configFilePath);
                    }
                    catch (Exception ex)
                    {
                        ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                        session.Log("Error loading XML file {0} {1} ", configFilePath, ex.Message);
                    }

                    // Return the XML file with the values
                    if (configFile != null)
                    {
                        // The whole file is written to the MSI log, so every setting in it appears
                        // there.
                        session.Log("Configuration file:\n\n{0}\n\n", configFile.ToString());

                        return configFile;
                    }

                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error retrieving config file {0} {1} ", configFilePath, ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Retrieves a specific element from the designated configuration file
        /// </summary>
        /// <param name="configFile">An XDocument configuration file to search for</param>
        /// <param name="settingName">String value for the desired setting name</param>
        /// <param name="session">Msi Installer session object</param>
        /// <returns>String value representing the value of the setting element found in the target configuration file</returns>
        public static string GetSettingValue(XDocument configFile, string settingName, Session session)
        {
            string settingValue = null;

            if (configFile == null)
            {
                return settingValue;
            }

            // Descendants searches all depths, so settings from every settings section inside
            // userSettings are searched together and the first match wins.
            IEnumerable<XElement> sections = configFile.Descendants("userSettings");

            try
            {
                // Find the setting element with the requested name
                XElement settingElement = sections.Descendants("setting").Where(element =>
                element != null
                && element.Attribute("name") != null
                && element.Attribute("name").Value == settingName)
                .FirstOrDefault();

                if (settingElement != null)
                {
                    // Value joins all descendant text, so for
                    // <setting><value>True</value></setting> this yields "True".
                    settingValue = settingElement.Value;
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error: The settings file threw an exception: {0}", ex.Message);
            }


            return settingValue;
        }

        /// <summary>
        /// Verifies whether the designated XDocument has a userSettings element node
        /// </summary>
        /// <param name="configXmlFile">An XDocument configuration file</param>
        /// <param name="session">Msi Installer session object</param>
        /// <param name="configFileName">The name of the target configuration file</param>
        /// <returns>True if the XDocument file has a userSettings element node, false if otherwise</returns>
        public static bool HasUserSettings(XDocument configXmlFile, Session session, string configFileName)
        {
            bool hasUserSettings = false;

            try
            {
                hasUserSettings = configXmlFile.Descendants("userSettings").Any();
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error looking for userSettings in the config file {0} {1} ", configFileName, ex.Message);
            }

            return hasUserSettings;
        }

        /// <summary>
        /// Sets a boolean value for a userSetting setting in all roaming roots folders specified
        /// </summary>
        /// <param name="settingName">The setting name to be modified in the configuration file</param>
        /// <param name="settingValue">The Boolean as a string value for the configuration setting</param>
        /// <param name="fenvatoPaths">IEnumarable list of locations for Fenvato installation paths</param>
        /// <param name="session">Msi Installer session object</param>
        public static void SetBooleanUserSettingOnRoamingFolder(string settingName, string settingValue, IEnumerable<string> fenvatoPaths, Session session)
        {
            // Log this action
            session.Log(string.Format("Attempt to set a new value to roaming setting: {0}\nValue: {1}", settingName, settingValue));

            try
            {
                // Search on provided path
                foreach (var fenvatoPath in fenvatoPaths)
                {
                    // Short-circuit evaluation keeps empty paths from reaching the helper.
                    if (!string.IsNullOrEmpty(fenvatoPath) && (CustomActionHelper.SetBooleanIfExistsUserSetting(
                         fenvatoPath,
                         settingName,
                         settingValue,
                         session)
                    ))
                    {
                        session.Log(string.Format("Setting: {0} has been successfuly updated on roaming path: {1}", settingName, fenvatoPath));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error updating boolean setting on roaming folder. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets a value for a userSetting setting in all roaming roots folders specified
        /// </summary>
        /// <param name="settingName">The setting name to be modified in the configuration file</param>
        /// <param name="settingValue">The value to be modified in theconfiguration file</param>
        /// <param name="fenvatoPaths">IEnumarable list of locations for Fenvato installation paths</param>
        /// <param name="session">Msi Installer session object</param>
        /// <param name="pluginNameDll">The name of the plugin to be updated</param>
        public static void UpdatePluginUserSettingOnRoamingFolder(string settingName, string settingValue, string pluginNameDll, IEnumerable<string> fenvatoPaths, Session session)
        {
            // Log this action
            session.Log(string.Format("Attempt to set a new value to plugin {0}'s roaming setting: {1} - Value: {2}", pluginNameDll, settingName, settingValue));

            try
            {
                // "Fenvato.Smartpoint.Plugins.Foo.dll" becomes "Fenvato.Smartpoint.Plugins.Foo".
                var pluginName = Path.GetFileNameWithoutExtension(pluginNameDll);

                // Plugin user config element
                var pluginElementName = GetPluginUserSettingNode(pluginName);

                session.Log($"Plugin name = '{pluginName}' node = '{pluginElementName}'");

                // Search on roaming path
                foreach (var fenvatoPath in fenvatoPaths)
                {
                    if (Directory.Exists(fenvatoPath))
                    {

                        session.Log($"..searching in fenvato path '{fenvatoPath}'");
                        string pluginUserSettingFolder = GetPluginUserSettingFolder(fenvatoPath, pluginName);

                        if (Directory.Exists(pluginUserSettingFolder))
                        {
                            // Get the user.config file path
                            var userConfigFilePath = GetPluginUserSettingPath(pluginUserSettingFolder);

                            if (File.Exists(userConfigFilePath))
                            {
                                session.Log($"Plugin user config file found in '{userConfigFilePath}'");

                                // Get the user.config file contents
                                var userConfigFile = GetConfigurationFile(pluginUserSettingFolder, "user.config", session);

                                // Update the user.config settings
                                if (userConfigFile != null)
                                {
                                    // Descendants never returns null; only Any() decides whether
                                    // the section exists.
                                    var pluginNodeElement = userConfigFile.Descendants("userSettings").Descendants(pluginElementName);

                                    if (pluginNodeElement != null && pluginNodeElement.Any())
                                    {
                                        var settings = pluginNodeElement.Descendants("setting");

                                        foreach (var setting in settings)
                                        {
                                            // A setting without a name attribute throws here,
                                            // which ends the loop over every remaining path.
                                            var currentSettingName = setting.Attribute("name").Value;
                                            // Names are compared without regard to case, so
                                            // "marketplaceenabled" matches "MarketplaceEnabled".
                                            if (currentSettingName.ToUpperInvariant() == settingName.ToUpperInvariant())
                                            {
                                                session.Log($"Current setting '{settingName}' value = {currentSettingName}");

                                                var currentSettingValue = setting.Descendants("value").FirstOrDefault();

                                                if (currentSettingValue != null)
                                                {

                                                    // Only an existing value element is changed; a
                                                    // setting without one is left as is.
                                                    currentSettingValue.Value = settingValue;

                                                    session.Log(string.Format("Saving changes to {0}", userConfigFilePath));
                                                    // Save to root
                                                    userConfigFile.Save(userConfigFilePath);

                                                    session.Log("File updated successfully!");
                                                }

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    session.Log($"Unable to load config file from '{userConfigFilePath}'");
                                }

                            }
                            else
                            {
                                session.Log($"The file {userConfigFilePath} does not exist");
                            }

                        }
                        else
                        {
                            session.Log($"The folder {pluginUserSettingFolder} does not exist");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log("Error updating boolean setting on roaming folder. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the save fails, for example for a read-only file
        /// or a missing folder.
        /// </summary>
        public static bool SaveConfigFile(string path, string fileName, XDocument configFile, Session session)
        {
            bool result = false;

            try
            {
                session.Log($"Trying to save configuration file {fileName} in path {path}");

                configFile.Save(
                    Path.Combine(
                        path,
                        fileName));

                result = true;

                session.Log("Configuration file saved successfully");
            }
            catch (Exception ex)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(ex);
                session.Log($"Error while saving file {fileName}. Exception {ex.Message}");
            }

            return result;

        }

        #region Private Methods

        /// <summary>
        /// Gets the plugin user settings key depending on the plugin it is
        /// </summary>
        /// <param name="pluginName">The plugin name</param>
        /// <returns>A string containing the plugin settings configuration key</returns>
        private static string GetPluginUserSettingNode(string pluginName)
        {
            // Returns 'Fenvato.Smartpoint.Plugins.<Name>.Properties.Settings'
            return $"Fenvato.Smartpoint.Plugins{Path.GetExtension(pluginName)}.Properties.Settings";
        }

        /// <summary>
        /// Gets the expected plugin user settings folder path depending on the plugin it is
        /// </summary>
        /// <param name="path">The base path</param>
        /// <param name="pluginName">The name of the plugin</param>
        /// <returns>The plugin user settings folder path</returns>
        private static string GetPluginUserSettingFolder(string path, string pluginName)
        {
            return Path.Combine(path, pluginName);
        }

        /// <summary>
        /// Gets the plugin user settings config file path
        /// </summary>
        /// <param name="path">Folder where to search</param>
        /// <returns>A path with the 'user.config' file for the plugin user settings</returns>
        private static string GetPluginUserSettingPath(string path)
        {
            return Path.Combine(path, "user.config");
        }
        #endregion
    }
}
