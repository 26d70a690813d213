// Stand-in for the host's UI authorization service (which host screens the agent may use).
namespace Fenvato.Smartpoint.Core.Interfaces.Services
{
    public interface IUIAuthorizationService
    {
    }

    public class UIAuthorizationService : IUIAuthorizationService
    {
    }
}
