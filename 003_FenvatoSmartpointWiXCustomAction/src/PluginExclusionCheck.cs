/*
 * Reads plugin folder lists from XML files, lists the .dll and .exe files found in those folders,
 * and loads an embedded list of excluded plugins. GetPluginsFromPath turns each XML file's folder
 * entries into existing directory paths, and FindAllPlugins collects the file names found in those
 * paths. FindPluginsExcluded reads its list from a resource built into this assembly. Errors are
 * logged to the installer session and passed to ApplicationInsightsHelper, and each method returns
 * whatever it collected before the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public class PluginExclusionCheck
    {

        /// <summary>
        /// Each *.xml file in pluginLocations is parsed, and every folder element under its root
        /// gives one candidate path. When the element's relative attribute parses as true, the path
        /// is joined to smartpointBaseDirectory. Only directories that exist are kept. A missing
        /// relative attribute, or a value other than true or false, throws inside the per-file try,
        /// so the rest of that file is skipped. Folders already added from that file stay in the
        /// list.
        /// </summary>
        private static List<string> GetPluginsFromPath(DirectoryInfo pluginLocations, Session session, string smartpointBaseDirectory)
        {
            var pluginFolders = new List<string>();
            if (pluginLocations.Exists)
            {
                foreach (var plugin in pluginLocations.GetFiles("*.xml"))
                {
                    try
                    {
                        XDocument configFile;
                        // The stream is disposed as soon as the document is loaded, so the file is
                        // not held open while its elements are read.
                        using (Stream pluginConfigStream = plugin.OpenRead())
                        {
                            configFile = XDocument.Load(pluginConfigStream);
                        }
                        foreach (var folderElem in configFile.Root.Elements("folder"))
                        {
                            var folder = folderElem.Value;
                            if (bool.Parse(folderElem.Attribute("relative").Value))
                                folder = Path.Combine(smartpointBaseDirectory, folder);
                            if (Directory.Exists(folder))
                            {
                                pluginFolders.Add(folder);
                                session.Log("Plugin location " + folder + ", specified in " + plugin + ", added to the list.");
                            }
                            else
                            {
                                session.Log("Plugin location " + folder + ", specified in " + plugin + ", does not exist.");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ApplicationInsightsHelper.CaptureExceptionTelemetryData(e);
                        session.Log("Could not load locations specified in " + plugin);
                    }
                }
            }
            return pluginFolders;
        }

        /// <summary>
        /// The result holds file names, not full paths. The same name found in two folders appears
        /// twice in the result. ToList runs every parallel enumeration before the names are sorted
        /// with the default string comparer.
        /// </summary>
        private static IEnumerable<string> FindAllPlugins(IEnumerable<string> locations)
        {
            IEnumerable<string> plugins = Enumerable.Empty<string>();
            foreach (var location in locations)
            {
                plugins = plugins.Concat(GetFiles(location, new[] { "*.dll", "*.exe" }, SearchOption.TopDirectoryOnly));
            }
            plugins = plugins.ToList().OrderBy(f => f);
            return plugins;
        }

        /// <summary>
        /// The patterns are searched in parallel, so the order in which results from different
        /// patterns arrive is not fixed. Callers that need a stable order must sort the result.
        /// Only the file name is kept from each FileInfo.
        /// </summary>
        public static IEnumerable<string> GetFiles(string path, string[] searchPatterns, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return searchPatterns.AsParallel().SelectMany(searchPattern =>
                    Directory.EnumerateFiles(path, searchPattern, searchOption).Select(p => new FileInfo(p)).Select(f => f.Name));
        }

        private static IEnumerable<string> FindPluginsExcluded(Session session)
        {
            var pluginsExcluded = new List<string>();
            try
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                XDocument configFile;
                // The resource name is the assembly's simple name followed by
                // .NonValidPlugins.xml. For an assembly named A, this gives A.NonValidPlugins.xml.
                string resourceFilePath = $"{(executingAssembly.GetName()).Name}.NonValidPlugins.xml";
                // If no resource has that name, the stream is null and Load throws. The catch then
                // returns an empty list.
                using (Stream pluginConfigStream = executingAssembly.GetManifestResourceStream(resourceFilePath))
                {
                    configFile = XDocument.Load(pluginConfigStream);
                }
                foreach (var plugin in configFile.Root.Elements("Plugin"))
                {
                    // The element text is stored exactly as written, with no trimming or path
                    // resolution.
                    var pluginFullPath = plugin.Value;
                    pluginsExcluded.Add(pluginFullPath);
                }
            }
            catch (Exception e)
            {
                ApplicationInsightsHelper.CaptureExceptionTelemetryData(e);
                session.Log("Error Loading Plugin Banned List.");
            }
            return pluginsExcluded;
        }


    }
}
