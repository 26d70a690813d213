using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Reads attributes and child elements of script XML by name, ignoring case.
    /// </summary>
    public static class CaseInsensitiveExtensionMethods
    {
        public static XAttribute AttributeIC(this XElement element, XName name) =>
            element?.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name.LocalName, StringComparison.OrdinalIgnoreCase));

        public static string AttributeValueIc(this XElement element, XName name) => element.AttributeIC(name)?.Value;

        public static XElement ElementIC(this XElement element, XName name) =>
            element?.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name.LocalName, StringComparison.OrdinalIgnoreCase));

        /// <summary>"True"/"False" in any case; a missing or other value gives the default.</summary>
        public static bool AttributeToBool(this XElement element, XName name, bool defaultValue = false) =>
            bool.TryParse(element.AttributeValueIc(name)?.Trim(), out bool value) ? value : defaultValue;

        public static int AttributeToInteger(this XElement element, XName name, int defaultValue = 0) =>
            int.TryParse(element.AttributeValueIc(name)?.Trim(), out int value) ? value : defaultValue;

        /// <summary>Every attribute by its name as written (the first of names that differ only in case).</summary>
        public static Dictionary<string, string> GetAllAttributes(this XElement element)
        {
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XAttribute attribute in element.Attributes().Where(a => !attributes.ContainsKey(a.Name.LocalName)))
            {
                attributes.Add(attribute.Name.LocalName, attribute.Value);
            }
            return attributes;
        }
    }
}
