namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Whether a feature is on for the current session.
  /// </summary>
  public interface IFeatureChecker
  {
    bool IsFeatureEnabled(string featureName);
  }
}
