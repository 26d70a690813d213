using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers
{
  /// <summary>
  /// The agent's cloud session token: the agent's e-mail address, then the token for that address.
  /// </summary>
  public class SessionTokenWrapper : ISessionTokenWrapper
  {
    private readonly IEmailRetriever _emailRetriever;
    private readonly ISessionTokenRetriever _sessionTokenRetriever;

    public SessionTokenWrapper(IEmailRetriever emailRetriever, ISessionTokenRetriever sessionTokenRetriever)
    {
      _emailRetriever = emailRetriever;
      _sessionTokenRetriever = sessionTokenRetriever;
    }

    public string GetSessionToken() => _sessionTokenRetriever.Retrieve(_emailRetriever.Retrieve());
  }
}
