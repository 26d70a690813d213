/*
 * Fills the notifier details view from the history XML. The constructor lists distinct source
 * names, most recent first, and selects the first one. The selection handler reloads the file and
 * binds five lists for the chosen source: information, other, warning, error and all entries. Each
 * entry is shown as "time date - message", newest first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Fenvato.Smartpoint.Plugins.Notifier.Common;
using System.Linq;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Plugins.Notifier
{
    /// <summary>
    /// Interaction logic for NotificationDetails.xaml
    /// </summary>
    public partial class NotificationDetails :UserControl
    {
        public NotificationDetails()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it uses the named list boxes.
            LoadNotifications();
        }

        /// <summary>
        /// Remove items of the Source list box.
        /// <para/>
        /// Object to be removed: ListNotificationsSource.Items
        /// </summary>
        private void ClearItemsInSourceListbox()
        { 
            ListNotificationsSource.Items.Clear();
        }


        /// <summary>
        /// Load notifications on the WPF screen
        /// </summary>
        private void LoadNotifications()
        {
            var xmlFilePath = Helper.GetXmlFile.Normalize();
            if (xmlFilePath != null)
            {
                // Items must be empty before ItemsSource is assigned, since WPF rejects
                // ItemsSource while Items holds entries.
                ClearItemsInSourceListbox();
                var xmlDoc = Helper.LoadXmlDocument(xmlFilePath);
                // Sorting happens before Distinct, so each name takes the position of its newest
                // entry. For example, A at 10:00, B at 09:00 and A at 08:00 give [A, B]. An entry
                // without TimeStamp or Name, or with an unparseable time, throws here.
                var sourcesList = xmlDoc.Descendants("Source").OrderByDescending(i => DateTime.Parse(i.Element("TimeStamp").Value)).Select(i => i.Attribute("Name").Value).Distinct().ToList();
                ListNotificationsSource.ItemsSource = sourcesList;
                // An empty history selects nothing, so the per-type lists stay unbound.
                if (sourcesList.Any())
                {
                    ListNotificationsSource.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Close the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes whichever window hosts this control, such as the dialog from
            // Helper.ShowDetailsScreen.
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// Source changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListNotificationsSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string xmlFilePath = Helper.GetXmlFile.Normalize();
            // Reloads the file on each selection, so entries written since the view opened are
            // included.
            var xmlDoc = Helper.LoadXmlDocument(xmlFilePath);

            // Null when nothing is selected, and then no Name attribute matches.
            var sourceName = ListNotificationsSource.SelectedValue as string;

            // Contains matches a substring, so a Type such as INFORMATION_X also lands here. The
            // query is deferred and is re-evaluated each time the list enumerates it.
            var notifyInformation = xmlDoc.Descendants("Source").Where(t => t.Element("Type").Value.Contains("INFORMATION") && t.Attribute("Name").Value == sourceName)
                .OrderByDescending(t => DateTime.Parse(t.Element("TimeStamp").Value))
                .Select(t => (string.Format("{0} - {1}", Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortTimeString()+" "+ Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortDateString(), t.Element("Message").Value)));
            ListNotificationsInformation.ItemsSource = notifyInformation;

            var notifyOther = xmlDoc.Descendants("Source").Where(t => t.Element("Type").Value.Contains("OTHER") && t.Attribute("Name").Value == sourceName)
                .OrderByDescending(t => DateTime.Parse(t.Element("TimeStamp").Value))
                .Select(t => (string.Format("{0} - {1}", Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortTimeString() + " " + Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortDateString(), t.Element("Message").Value)));
            ListNotificationsOther.ItemsSource = notifyOther;

            var notifyWarning = xmlDoc.Descendants("Source").Where(t => t.Element("Type").Value.Contains("WARNING") && t.Attribute("Name").Value == sourceName)
            .OrderByDescending(t => DateTime.Parse(t.Element("TimeStamp").Value))
                .Select(t => ( string.Format("{0} - {1}", Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortTimeString() + " " + Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortDateString(), t.Element("Message").Value)));
            ListNotificationsWarnings.ItemsSource = notifyWarning;

            // Unlike the other categories, errors require Type to equal ERROR exactly.
            var notifyErrors = xmlDoc.Descendants("Source").Where(t => t.Element("Type").Value.Equals("ERROR") && t.Attribute("Name").Value == sourceName)
                .OrderByDescending(t => DateTime.Parse(t.Element("TimeStamp").Value))
                .Select(t => (string.Format("{0} - {1}", Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortTimeString() + " " + Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortDateString(), t.Element("Message").Value)));
            ListNotificationsErrors.ItemsSource = notifyErrors;

            // There is no type filter, so every entry of the source is listed whatever its
            // category.
            var notifyAll = xmlDoc.Descendants("Source")
                .Where(t => t.Attribute("Name").Value == sourceName)
                .OrderByDescending(t => DateTime.Parse(t.Element("TimeStamp").Value))
                .Select(t =>
                    (string.Format("{0} - {1}",
                        Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortTimeString() +
                        " " +
                        Convert.ToDateTime(t.Element("TimeStamp").Value).ToShortDateString(), t.Element("Message").Value)));
            ListNotificationsAll.ItemsSource = notifyAll;
            var red = new SolidColorBrush(Colors.Red);
            // Only the error list is coloured red, reapplied on each selection.
            ListNotificationsErrors.Foreground = red;
        }
    }
}
