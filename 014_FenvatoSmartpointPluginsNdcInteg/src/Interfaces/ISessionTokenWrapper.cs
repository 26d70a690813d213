namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Gets the signed-on agent's cloud session token.
  /// </summary>
  public interface ISessionTokenWrapper
  {
    string GetSessionToken();
  }
}
