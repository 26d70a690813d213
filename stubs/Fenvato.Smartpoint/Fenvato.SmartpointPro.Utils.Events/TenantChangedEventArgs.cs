// Stand-in for the host's tenant-changed event arguments.
using System;

namespace Fenvato.SmartpointPro.Utils.Events
{
    public class TenantChangedEventArgs : EventArgs
    {
    }
}
