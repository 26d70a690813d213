namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Gets a cloud session token for an agent's e-mail address.
  /// </summary>
  public interface ISessionTokenRetriever
  {
    string Retrieve(string email);
  }
}
