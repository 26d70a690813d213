namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Feature flags of the current environment and PCC, loaded once and cached.
  /// </summary>
  public interface IFeatureCacheProvider
  {
    void Initialize();

    bool IsEnabled(string featureName);
  }
}
