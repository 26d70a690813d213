// Stand-in for the host's licence store: one <guid>.xml file per licence in the user's roaming Fenvato\Marketplace\Licenses folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fenvato.Marketplace.Common
{
    public class LicenseRepository
    {
        private readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato", "Marketplace", "Licenses");

        /// <summary>The licences' HTML pages are the host's; this store keeps the licences only.</summary>
        public LicenseRepository(bool createHtmlContentIfDoesntExist)
        {
        }

        public IEnumerable<License> ReadAllLicenses()
        {
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").Select(file => License.FromXml(File.ReadAllText(file))).ToList()
                : new List<License>();
        }

        public void Delete(Guid guid)
        {
            File.Delete(Path.Combine(folder, guid + ".xml"));
        }

        public void Save(License license)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, license.Guid + ".xml"), license.Xml);
        }
    }
}
