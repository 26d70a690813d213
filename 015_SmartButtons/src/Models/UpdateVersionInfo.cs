/*
 * Describes an available release (version, installer and site URLs, date and notes) together with
 * the user's reminder settings: remind later, last check time, popup interval in days, and whether
 * to ignore this update.
 */
using System;
using System.Collections.Generic;

namespace SmartButtons.Models
{
    public class UpdateVersionInfo
    {
        public string LatestVersion { get; set; }
        public string MsiInstallerUrl { get; set; }
        public string ExeInstallerUrl { get; set; }
        public string SiteUrl { get; set; }
        public DateTime ReleaseDate { get; set; }
        public List<string> ReleaseNotes { get; set; }


        public bool RemindLater { get; set; }
        public DateTime LastCheck { get; set; }
        public int ShowPopupEveryNdays { get; set; }
        public bool IgnoreThisUpdate { get; set; }
    }
}
