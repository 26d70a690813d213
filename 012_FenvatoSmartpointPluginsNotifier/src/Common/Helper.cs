/*
 * Locates, loads and displays the notifier history, an XML file in the local application data
 * folder. LoadXmlDocument never returns null. If loading fails, it writes a file holding only an
 * empty Notify root. If that also fails, it falls back to an empty in-memory document.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.Notifier.Properties;

namespace Fenvato.Smartpoint.Plugins.Notifier.Common
{
    internal static class Helper
    {
        /// <summary>
        /// Holds the latest dialog; each ShowDetailsScreen call replaces it with a new window.
        /// </summary>
        private static ISmartDialogWindow window;

        /// <summary>
        /// Recomputed on every read from the settings file name, so a changed NotifierHistoryFile
        /// applies on the next access.
        /// </summary>
        internal static string GetXmlFile =>
            Path.Combine(UIHelper.Instance.LocalAppDataFolder.FullName, Properties.Settings.Default.NotifierHistoryFile)
                .Normalize();

        internal static void ShowDetailsScreen()
        {
            window = UIHelper.Instance.CreateNewSmartDialogWindow("DWINDOW_NOTIFIER");
            window.Content = new NotificationDetails();
            // Equal minimum, maximum and actual sizes, with NoResize, pin the dialog at 800 by
            // 500.
            window.Width = 800;
            window.Height = 500;
            window.MaxWidth = 800;
            window.MaxHeight = 500;
            window.MinHeight = 500;
            window.MinWidth = 800;
            window.ResizeMode = System.Windows.ResizeMode.NoResize;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Title = "Notifier - Most recent events";
            window.Show();
        }

        internal static XDocument LoadXmlDocument(string file)
        {
            XDocument notifiersHistory = null;
            try
            {
                notifiersHistory = XDocument.Load(file);
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, $"Error on loading {Properties.Settings.Default.NotifierHistoryFile}.", ex.Message);
            }

            // A failed load leaves the document null and leads to rewriting the file, replacing
            // whatever unreadable content it held.
            return notifiersHistory ?? CreateNotifyXmlHistoryFile(file);
        }

        private static XDocument CreateNotifyXmlHistoryFile(string file)
        {
            XDocument notifiersHistory = null;
            try
            {
                var xDoc = new XmlDocument();
                var xmlRoot = xDoc.CreateElement("Notify");
                xDoc.AppendChild(xmlRoot);
                xDoc.Save(file);
                notifiersHistory = XDocument.Load(file);
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, $"Error on creating {Properties.Settings.Default.NotifierHistoryFile}.", ex.Message);
            }

            // If writing also fails, a rootless document is returned, and queries on it find no
            // Source elements.
            return notifiersHistory ?? new XDocument();
        }        
    }
}
