// Stand-in for the host's tenant-changed event arguments.
using System;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.SmartpointPro.Utils.Events
{
    public class TenantChangedEventArgs : EventArgs
    {
        public Tenant NewTenant { get; set; }
    }
}
