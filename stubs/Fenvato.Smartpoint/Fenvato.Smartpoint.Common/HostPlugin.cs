// Stand-in for the host's plug-in base class and its plug-in contract.
using System;

namespace Fenvato.Smartpoint.Common
{
    public interface IPlugin
    {
        string Name { get; set; }
        string Version { get; set; }
    }

    public class HostPlugin : IPlugin
    {
        public string Name { get; set; }

        public string Version { get; set; }

        /// <summary>The plug-in's identity: the class's [Guid].</summary>
        public Guid Guid => GetType().GUID;

        /// <summary>Whether the host delivers its events to the plug-in (switched by PluginDisablerHelper).</summary>
        public bool IsEnabled { get; internal set; } = true;

        public virtual void Execute()
        {
        }
    }
}
