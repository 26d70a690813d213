// Stand-in for the host's agent-alert message content types.
namespace Fenvato.Smartpoint.CommonLibrary.Interfaces
{
    public enum MessageContentTypeEnum
    {
        Text,
        Image
    }
}
