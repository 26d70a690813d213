namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Finds the signed-on agent's e-mail address.
  /// </summary>
  public interface IEmailRetriever
  {
    string Retrieve();
  }
}
