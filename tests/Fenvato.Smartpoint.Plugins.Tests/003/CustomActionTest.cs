/*
 * Base for the installer custom-action tests. Each instance makes a fresh temporary folder, points
 * the roaming-settings folder and the registry's profiles directory into it, and deletes the
 * folder again on dispose. Helpers create sub-folders there, write user.config XML in the
 * userSettings layout and read one setting back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenvato.Smartpoint.StandIn;
using Microsoft.Win32;

namespace Fenvato.Smartpoint.Plugins.Tests.Part003
{
    /// <summary>
    /// A temporary folder per test that stands for the machine the installer runs on: the user's roaming
    /// folder (%APPDATA%) and the registry's profiles folder both point into it.
    /// </summary>
    public abstract class CustomActionTest : IDisposable
    {
        /// <summary>
        /// Shared by all tests rather than made per test; MONO_REGISTRY_PATH points Mono's registry
        /// at it.
        /// </summary>
        private static readonly string RegistryFolder = Path.Combine(Path.GetTempPath(), "part003-registry");
        /// <summary>
        /// Saved before the constructor changes it, and put back in Dispose.
        /// </summary>
        private readonly string appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "part003-" + Guid.NewGuid().ToString("N"));

        protected CustomActionTest()
        {
            StandInHost.Reset();
            Directory.CreateDirectory(Folder);
            // On Unix, Environment.SpecialFolder.ApplicationData resolves through XDG_CONFIG_HOME,
            // so the code under test finds roaming settings under Folder/appdata.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir("appdata"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList", "ProfilesDirectory", Dir("Users"));
        }

        protected string Dir(params string[] parts)
        {
            return Directory.CreateDirectory(Path.Combine(Folder, Path.Combine(parts))).FullName;
        }

        protected static string UserConfig(string section, params (string Name, string Value)[] settings)
        {
            var sectionElement = new XElement(section);
            foreach (var setting in settings)
            {
                sectionElement.Add(new XElement("setting", new XAttribute("name", setting.Name), new XElement("value", setting.Value)));
            }

            return new XElement("configuration", new XElement("userSettings", sectionElement)).ToString();
        }

        protected static string Setting(string file, string name)
        {
            // Gives the value of the first setting with that name, or null when no setting has it.
            return XDocument.Parse(File.ReadAllText(file)).Descendants("setting").Where(e => (string)e.Attribute("name") == name).Select(e => e.Element("value").Value).FirstOrDefault();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Directory.Delete(Folder, true);
        }
    }
}
