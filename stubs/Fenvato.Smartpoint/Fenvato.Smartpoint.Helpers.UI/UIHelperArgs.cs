// Stand-in for the host's panel-opened event data: which side panel opened.
using System;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public class UIHelperArgs : EventArgs
    {
        public Panels Panel { get; set; }
    }
}
