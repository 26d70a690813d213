using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Autofac;
using Fenvato.Smartpoint.Plugins.Notifier;
using Fenvato.Smartpoint.Plugins.Notifier.Common;
using Fenvato.Smartpoint.Plugins.Notifier.Properties;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.Smartpoint.Plugins
{
    /// <summary>
    /// Plugin Class
    /// </summary>
    [SmartPointPlugin(Developer = "Jordan Sample", Company = "Fenvato, Inc", Description = "Provides centralized notifications to Smartpoint", Version = "1.0", Build = "1")]
    public class Plugin : HostPlugin
    {
        /// <summary>
        /// Notifications
        /// </summary>
        private static List<Notification> notifications;
        #region Smartpoint Core Service

        /// <summary>
        /// Smartpoint Core Service
        /// </summary>
        private ISmartpointCoreService smartpointCoreService;
        #endregion

        /// <summary>
        /// Is Valid For Add Notification
        /// </summary>
        private static bool isAddNotificationAuthorized;
        /// <summary>
        /// The entry point of the fuctionality provided by the Plugin.
        /// </summary>
        public override void Execute()
        {
            // Notifications are recorded only once the Smartpoint ready handler has confirmed
            // authorization; until then NotifyEvent ignores every call.
            Name = "Notifier";
            // The list is static and rebuilt on each Execute, so it holds only notifications
            // received since the latest start; the history file is what persists.
            notifications = new List<Notification>();
            CoreHelper.Instance.OnSmartpointReady += HostContainer_SmartpointReady;
        }

        /// <summary>
        /// Called by other Plugins
        /// </summary>
        /// <param name="pluginSender">The plugin object of type IPlugin that sent this request.</param>
        /// <param name="parameter">The parameter containing the data being sent to this plugin.</param>
        /// <returns>Returns a Dictionary object with the information being transmitted in return to the caller Plugin.</returns>
        [PluginInvokedMethod(Command = "NOTIFYEVENT")]
        public Dictionary<string, object> NotifyEvent(IPlugin pluginSender, Dictionary<string, object> parameter)
        {
            // A null parameter, or an unauthorized user, makes this a silent no-op; callers always
            // receive null either way.
            if (parameter != null && isAddNotificationAuthorized)
            {
                // Ensures the history file exists before its age and size are checked, because
                // ValidateNotifierFile reads the file's creation time and length.
                CheckXmlExistsOrCreate();
                ValidateNotifierFile();

                Notification notification = new Notification();

                // The indexer throws KeyNotFoundException when a key is absent, so senders must
                // supply Source, Message, Type and TimeStamp even when a value is null.
                if (parameter[nameof(notification.Source)] != null && parameter[nameof(notification.Message)] != null && parameter[nameof(notification.Type)] != null)
                {
                    // Parses the timestamp before any field is assigned, so a malformed date
                    // throws here and nothing is added to the list or the file.
                    DateTime.Parse(parameter[nameof(notification.TimeStamp)].ToString(), CultureInfo.InvariantCulture);

                    notification.Source = parameter[nameof(notification.Source)].ToString();
                    notification.Message = parameter[nameof(notification.Message)].ToString();
                    notification.Type = parameter[nameof(notification.Type)].ToString();
                    // The timestamp must parse under the invariant culture, for example
                    // "2024-03-05T14:30:00" or "03/05/2024 14:30", whatever the terminal's locale.
                    notification.TimeStamp = DateTime.Parse(parameter[nameof(notification.TimeStamp)].ToString(), CultureInfo.InvariantCulture);

                    // The notification is kept in memory even when AddParametersToXML declines to
                    // write it because of invalid XML characters.
                    notifications.Add(notification);
                    AddParametersToXML(notification);
                }
            }

            return null;
        }

        /// <summary>
        /// Adds Notication Icon to Smartpoint Window
        /// </summary>
        /// <param name="window">Smartpoint Window to add icon</param>
        private void AddIconNotifier(ISmartTerminalWindow window)
        {
            if (CanAddNotifier())
            {
                NotificationControl notification = new NotificationControl();

                // Multi-window layouts use each window's custom toolbar; otherwise the button goes
                // on the draggable toolbar, after a separator.
                if (smartpointCoreService.IsMultiWindowLayout)
                {
                    window.CustomToolbar.Add(notification);
                }
                else
                {
                    UIHelper.Instance.AddButtonToDraggableToolbar(window, notification, isSeparatorNeeded: true);
                }
            }
        }

        /// <summary>
        /// Handles the OnSmartpointReady event of the HostContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CoreHelperEventArgs"/> instance containing the event data.</param>
        private void HostContainer_SmartpointReady(object sender, CoreHelperEventArgs e)
        {
            // The core service is resolved here rather than in Execute because AddIconNotifier
            // reads IsMultiWindowLayout and needs the container ready.
            smartpointCoreService = PnrAssistContainer.Instance.Resolve<ISmartpointCoreService>();
            // Cached for NotifyEvent, which is called often and would otherwise repeat the plugin
            // round trip on every notification.
            isAddNotificationAuthorized = CanAddNotifier();

            if (isAddNotificationAuthorized)
            {
                CheckXmlExistsOrCreate();

                // Windows opened later are covered by this event; windows that already exist are
                // handled by the loop below.
                UIHelper.Instance.OnCreateSmartpointWindow += UIHelper_CreateSmartpointWindow;

                // Self initialized
                foreach (ISmartTerminalWindow window in UIHelper.Instance.SmartTerminalWindows)
                {
                    AddNotifierToSmartpointToolsMenu(window);
                    AddIconNotifier(window);
                }
            }
        }

        /// <summary>
        /// Is The user Authorized
        /// </summary>
        /// <returns>True is the User is Authorized</returns>
        private bool CanAddNotifier()
        {
            var result = false;
            // Asks another plugin for the product list; a missing key or a non List<string> value
            // counts as not authorized.
            var parameters = CoreHelper.Instance.InvokePluginCommand("GETAUTHORIZEDPRODUCTS", null, new HostPlugin());
            if (parameters != null && parameters.ContainsKey("AuthorizedProducts"))
            {
                if (parameters["AuthorizedProducts"] is List<string> authorizedProducts)
                {
                    // One authorized product is enough; an empty list yields false.
                    result = authorizedProducts.Any(p => TenantHelper.Instance.IsAuthorized(p, null));
                }
            }

            return result;
        }

        /// <summary>
        /// Handles the CreateSmartpointWindow event of the UIHelper control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void UIHelper_CreateSmartpointWindow(object sender, EventArgs e)
        {
            if (sender is ISmartTerminalWindow window)
            {
                AddNotifierToSmartpointToolsMenu(window);
                AddIconNotifier(window);
            }
        }

        /// <summary>
        /// Add Notifier Smartpoint  plugin to PNR Tools
        /// </summary>
        /// <param name="window">Window of Smartpoint to add</param>
        private void AddNotifierToSmartpointToolsMenu(ISmartTerminalWindow window)
        {
            if (CanAddNotifier()
                && TenantHelper.Instance.IsCurrentInstanceSmartpointPro()
                && UIHelper.Instance.CurrentTEControl != null)
            {
                Helpers.Tracing.LogInformation($"1100.00.Notifier-  Loading Notifier into Tools menu at window [{window.SmartWindowID}].");
                SmartMenuItem toolItem = new SmartMenuItem
                {
                    Header = "Notifications..."
                };
                toolItem.Click += (e, i) => { ShowNotifications(); };
                UIHelper.Instance.SetMenuItemInToolsMenu(toolItem, window.SmartpointUserControl);
            }
        }

        /// <summary>
        /// Create Notifier window
        /// </summary>
        private void ShowNotifications()
        {
            Helper.ShowDetailsScreen();
        }

        /// <summary>
        /// Validates Notifier Xml File
        /// </summary>
        private void ValidateNotifierFile()
        {
            string path = Helper.GetXmlFile;
            DateTime dateTimeFile = File.GetCreationTime(path);
            // The difference is negative for a file in the past, and Days truncates toward zero,
            // so a file created 7.5 days ago gives -7.
            TimeSpan difference = dateTimeFile - DateTime.Now;

            var daysOldFile = difference.Days;
            FileInfo fileInfo = new FileInfo(path);
            long fileSizeInKb = fileInfo.Length / 1024;

            if (fileInfo.Exists)
            {
                // Restarts the history when the file is exactly seven whole days old or when its
                // size in KB, rounded down, reaches the MaxFileSize setting.
                if (daysOldFile == -7 || fileSizeInKb >= Settings.Default.MaxFileSize)
                {
                    CreateNotifyXmlHistoryFile();
                }
            }
        }

        /// <summary>
        /// Add Parameters To Notifications File
        /// </summary>
        /// <param name="notification">Notification</param>
        private void AddParametersToXML(Notification notification)
        {
            try
            {
                // Text with characters that XML cannot hold would make Save fail, so such a
                // notification is logged and skipped instead.
                if (IsValidXmlString(notification))
                {
                    string input = Helper.GetXmlFile;
                    XDocument doc = Helper.LoadXmlDocument(input);
                    // Each entry becomes a Source element whose Name attribute is the sender;
                    // ListNotifications reads back this same shape.
                    doc.Element("Notify").Add(new XElement("Source",
                   new XAttribute("Name", notification.Source),
                   new XElement("Message", notification.Message),
                   new XElement("Type", notification.Type),
                   new XElement("TimeStamp", notification.TimeStamp)));
                    // The whole document is loaded and rewritten for each notification, so the
                    // cost of a write grows with the file until it is restarted.
                    doc.Save(input);
                }
            }
            catch (Exception exc)
            {
                Helpers.Tracing.LogError(exc, $"Error on saving {Settings.Default.NotifierHistoryFile}.", exc.Message);
            }
        }

        /// <summary>
        /// Is Valid Xml String
        /// </summary>
        /// <param name="notification">Notification</param>
        /// <returns>true is valid</returns>
        private bool IsValidXmlString(Notification notification)
        {
            bool result = false;
            try
            {
                // VerifyXmlChars throws on the first invalid character, and a null string throws
                // as well, so every field must be present and valid.
                XmlConvert.VerifyXmlChars(notification.Message);
                XmlConvert.VerifyXmlChars(notification.Source);
                XmlConvert.VerifyXmlChars(notification.Type);
                XmlConvert.VerifyXmlChars(notification.TimeStamp.ToString(CultureInfo.InvariantCulture));
                result = true;
            }
            catch (Exception exc)
            {
                Helpers.Tracing.LogError(exc, $"Error on add notification - {Settings.Default.NotifierHistoryFile}.", exc.Message);
            }

            if (!result)
            {
                Helpers.Tracing.LogInformation(string.Format(
                        NonLocalizableResources.INVALID_XML_NOTIFICATION_MESSAGE,
                        Settings.Default.NotifierHistoryFile,
                        notification.Source,
                        notification.Message,
                        notification.Type,
                        notification.TimeStamp));
            }

            return result;
        }

        /// <summary>
        /// Check that the file exists if it does not exist it will create it.
        /// </summary>
        /// <returns>Returns xml file</returns>
        private XDocument CheckXmlExistsOrCreate()
        {
            XDocument xDocument = new XDocument();

            string path = Helper.GetXmlFile;
            if (File.Exists(path))
            {
                // An existing file is loaded even though the result is never used, so a malformed
                // file would make the load fail.
                xDocument = Helper.LoadXmlDocument(path);
            }
            else
            {
                CreateNotifyXmlHistoryFile();
            }

            return xDocument;
        }

        /// <summary>
        /// Creates the notify XML history file.
        /// </summary>
        private void CreateNotifyXmlHistoryFile()
        {
            string path = Helper.GetXmlFile;
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Notify");

            document.AppendChild(root);

            // Writes an empty Notify root and replaces any existing file; this is how the history
            // is restarted.
            document.Save(path);
        }
    }
}

namespace Fenvato.Smartpoint.Plugins.Notifier
{
    #region Internal Classes
    internal class Notification
    {
        internal string Source
        {
            get;
            set;
        }

        internal string Message
        {
            get;
            set;
        }

        internal string Type
        {
            get;
            set;
        }

        internal DateTime TimeStamp
        {
            get;
            set;
        }
    }
    #endregion
}
