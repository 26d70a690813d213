/*
 * Loads an XML file into an XmlDocument, logging the path first and turning off resolution of
 * external resources.
 */
using System.Xml;
using Fenvato.Smartpoint.Helpers.Core;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    class XmlFileHelper
    {
        internal static XmlDocument LoadXmlFile(string filePath)
        {
            var _xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities the file refers to.
            _xmlDoc.XmlResolver = null;
            CoreHelper.Log(string.Format("Loading XML configuration file: {0}", filePath));
            _xmlDoc.Load(filePath);

            return _xmlDoc;
        }
    }
}
