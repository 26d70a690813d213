// Stand-in for the Hotel Retail library's token service (a sign-in server): it issues a token for the PCC of
// the agent signed on in the host's current terminal.
using System;
using Fenvato.Core.Services.Interfaces;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;

namespace Fenvato.Core.Services
{
    public class ZTokenService : IZTokenService
    {
        public string GetZToken()
        {
            string pcc = UIHelper.Instance.CurrentTEControl?.Connection?.HostUserSettings?.CurrentPcc ?? throw new DesktopUserNotSignedOnException();
            return $"{pcc}-{Guid.NewGuid():N}";
        }
    }
}
