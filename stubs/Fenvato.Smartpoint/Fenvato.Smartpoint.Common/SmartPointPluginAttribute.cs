// Stand-in for the host's plug-in attributes: the metadata of a plug-in class and the marker of its commands.
using System;

namespace Fenvato.Smartpoint.Common
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SmartPointPluginAttribute : Attribute
    {
        public string Id { get; set; }
        public string Organisation { get; set; }
        public string Developer { get; set; }
        public string Company { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PluginInvokedMethodAttribute : Attribute
    {
        public string Command { get; set; }
    }
}
