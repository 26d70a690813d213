/*
 * Builds the small dictionaries returned as plugin results, each holding a boolean under the key
 * "result" or a single caller-chosen key.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;

  internal static class PluginResult
  {
    /// <summary>
    /// One shared instance is returned by every Failure call, so callers must not modify it.
    /// </summary>
    private static readonly Dictionary<string, object> FailureResult = new()
    {
      { "result", false }
    };

    [SuppressMessage("Performance", "CA1861:Avoid constant arrays as arguments", Justification = "It is the performant way to return a dictionary with a single parameter.")]
    internal static Dictionary<string, object> Failure() => FailureResult;

    [SuppressMessage("Performance", "CA1861:Avoid constant arrays as arguments", Justification = "It is the performant way to return a dictionary with a single parameter.")]
    internal static Dictionary<string, object> Success() => Success(key: "result", value: true);

    [SuppressMessage("Performance", "CA1861:Avoid constant arrays as arguments", Justification = "It is the performant way to return a dictionary with a single parameter.")]
    internal static Dictionary<string, object> Success(string key, bool? value) => new()
    {
      { key, value }
    };

    [SuppressMessage("Performance", "CA1861:Avoid constant arrays as arguments", Justification = "It is the performant way to return a dictionary with a single parameter.")]
    internal static Dictionary<string, object> Success(KeyValuePair<string, object> keyValuePair) => new()
    {
      { "result", true },
      { keyValuePair.Key, keyValuePair.Value }
    };
  }
}
