/*
 * Shows today's notifications as a list in a user control that a popup hosts, reading them from
 * the XML history file at Helper.GetXmlFile. The constructor loads the list once. In the designer
 * it first fills ten sample rows, which a found file then replaces. The details button hides the
 * control while the full details screen is shown and brings it back afterward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Fenvato.Smartpoint.Plugins.Notifier.Common;



namespace Fenvato.Smartpoint.Plugins.Notifier
{
    public partial class ListNotifications : UserControl
    {
        public List<NotifyItem> NotifyItems { get; set; }
        SmartBalloon popupWindow;
        public ListNotifications()
        {
            InitializeComponent();

            // Sample rows exist only for the designer; at runtime NotifyItems stays null until a
            // history file is found.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                NotifyItems = new List<NotifyItem>();
                for (int i = 1; i <= 10; i++)
                {
                    NotifyItems.Add(new NotifyItem
                    {
                        Date = DateTime.Today.ToString(),
                        Time = DateTime.Now.ToShortTimeString(),
                        Message = $"Message {i}",
                        Plugin = "Plugin example"
                    });
                }
                lastNotificationsList.ItemsSource = NotifyItems;
            }

            LoadLastNotifications();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListNotifications"/> class.
        /// </summary>
        /// <param name="popupWindow">The popup window.</param>
        public ListNotifications(SmartBalloon popupWindow) : this()
        {
            this.popupWindow = popupWindow;
        }

        /// <summary>
        /// Load last 50 notifications
        /// </summary>
        void LoadLastNotifications()
        {
            string path = Helper.GetXmlFile.Normalize();
            string titleForNotAvailableReport = "No reports available";
            string title = "Last Notifications";

            // Get file contents
            if (path != null && File.Exists(path))
            {
                lTitle.Content = title;
                XDocument xDoc = Helper.LoadXmlDocument(path);

                    // Each Source element's TimeStamp is parsed with Convert.ToDateTime in the
                    // current culture, and only entries dated today are kept, newest first, capped
                    // at 50; with 80 entries today the list shows the 50 latest. Time comes from
                    // TimeOfDay, such as "14:05:30". Every Source needs a TimeStamp, Message and
                    // Type child and a Name attribute, because Element(...).Value or
                    // Attribute(...).Value on a missing node throws NullReferenceException.
                    NotifyItems = xDoc.Descendants("Source")
                    .Where(t => Convert.ToDateTime(t.Element("TimeStamp").Value).Date.Equals(DateTime.Today.Date))
                    .OrderByDescending(t => Convert.ToDateTime(t.Element("TimeStamp").Value))
                    .Select(t => new NotifyItem()
                    {
                        Date = Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortDateString(),
                        Time = Convert.ToDateTime(t.Element("TimeStamp").Value).TimeOfDay.ToString(),
                        Message = t.Element("Message").Value,
                        Plugin = t.Attribute("Name").Value,
                        Type = t.Element("Type").Value
                    }).Take(50).ToList();
                
                lastNotificationsList.ItemsSource = NotifyItems;
            }
            else
            {
                // Without the file the title says no reports are available, and the list gets no
                // items source.
                lTitle.Content = titleForNotAvailableReport;
            }
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Prevents the parent from closing
            Visibility = Visibility.Collapsed;
            Helper.ShowDetailsScreen();
            // The control is hidden only while ShowDetailsScreen runs and is shown again once it
            // returns.
            Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// NotifyItem
    /// </summary>
    public class NotifyItem
    {
        public string Message { get; set; }
        /// <summary>
        /// Date and Time hold text already formatted for display, not DateTime values.
        /// </summary>
        public string Date { get; set; }
        public string Time { get; set; }
        public string Plugin { get; set; }
        public string Type { get; set; }
    }
}
