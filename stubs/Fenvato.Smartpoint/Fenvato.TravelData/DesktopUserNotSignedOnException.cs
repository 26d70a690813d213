// Stand-in for the host's "agent not signed on" error.
namespace Fenvato.TravelData
{
    /// <summary>The agent is not signed on to the GDS.</summary>
    public class DesktopUserNotSignedOnException : System.Exception
    {
    }
}
