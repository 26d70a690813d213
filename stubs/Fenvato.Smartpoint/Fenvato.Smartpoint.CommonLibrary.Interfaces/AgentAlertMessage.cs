// Stand-in for the host's agent alert message.
namespace Fenvato.Smartpoint.CommonLibrary.Interfaces
{
    public class AgentAlertMessage
    {
        public string Category { get; set; }

        public string Message { get; set; }
    }
}
