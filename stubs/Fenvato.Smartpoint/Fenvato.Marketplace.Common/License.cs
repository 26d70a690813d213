// Stand-in for the host's Marketplace licence: a <license guid="…" core="true|false"/> element.
using System;
using System.Xml.Linq;

namespace Fenvato.Marketplace.Common
{
    public class License
    {
        public Guid Guid { get; private set; }

        internal string Xml { get; private set; }

        public bool IsCore()
        {
            return (bool?)XElement.Parse(Xml).Attribute("core") ?? false;
        }

        public static License FromXml(string xml)
        {
            return new License { Guid = Guid.Parse((string)XElement.Parse(xml).Attribute("guid")), Xml = xml };
        }
    }
}
