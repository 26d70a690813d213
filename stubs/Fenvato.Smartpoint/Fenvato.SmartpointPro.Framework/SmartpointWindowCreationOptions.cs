// Stand-in for the host's window creation options (content, owner and sizing of a new Smartpoint window).
using System;
using Fenvato.Smartpoint.Common;

namespace Fenvato.SmartpointPro.Framework
{
    public interface ISmartpointWindowCreationOptions
    {
        object Content { get; set; }
        string Name { get; set; }
        string Title { get; set; }
        ISmartpointWindow Owner { get; set; }
        Action<ISmartpointWindow> AdditionalSetup { get; set; }
        object SizableMode { get; set; }
    }

    public class SmartpointWindowCreationOptions : ISmartpointWindowCreationOptions
    {
        public object Content { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public ISmartpointWindow Owner { get; set; }
        public Action<ISmartpointWindow> AdditionalSetup { get; set; }
        public object SizableMode { get; set; }
    }
}
