// Stand-in for the host's unused-tickets request modes.
namespace Fenvato.UnusedTicketGateway.Models
{
    public enum UttRequestModeEnum
    {
        SinglePnrAllData
    }
}
