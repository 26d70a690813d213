namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  using Autofac;

  using Fenvato.Smartpoint.Container;
  using Fenvato.Smartpoint.Helpers;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;

  public static class NdcCarrierHelper
  {
    private static IReferenceDataHelperWrapper referenceDataHelperWrapper;

    /// <summary>
    /// Cached carrier list; an empty list is treated as not loaded and fetched again on the next
    /// call.
    /// </summary>
    public static List<string> NdcCarrierList { get; set; }

    /// <summary>
    /// whether ndc carriers list includes at least one carrier from the list of carriers in a specific nge response
    /// </summary>
    /// <param name="carrierCodeList">list of carriers codes from a specific nge response</param>
    internal static bool AnyNdcCarrier(List<string> carrierCodeList)
    {
      Stopwatch sw = Stopwatch.StartNew();
      try
      {
        // Reloads the list whenever it is null or empty, so an empty reference result is
        // re-queried on every call.
        NdcCarrierList = (NdcCarrierList is not null && !(NdcCarrierList.Count == 0)) ? NdcCarrierList : ReferenceDataHelper().GetNdcCarrierList();

        // A response matches only when one of its carrier codes is a known airline-direct
        // carrier.
        return carrierCodeList.Any(carrierCode => NdcCarrierList.Contains(carrierCode));
      }
      finally
      {
        sw.Stop();
        Tracing.LogInformation($"NDC: AnyNdcCarrier Time Taken: {sw.ElapsedMilliseconds} ms");
      }
    }

    private static IReferenceDataHelperWrapper ReferenceDataHelper()
    {
      Stopwatch sw = Stopwatch.StartNew();
      try
      {
        // The wrapper is resolved lazily once and reused for later calls.
        if (referenceDataHelperWrapper is null)
        {
          referenceDataHelperWrapper = SmartpointContainer.Instance.Resolve<IReferenceDataHelperWrapper>();
        }

        return referenceDataHelperWrapper;
      }
      finally
      {
        sw.Stop();
        Tracing.LogInformation($"NDC: ReferenceDataHelper Time Taken: {sw.ElapsedMilliseconds} ms");
      }
    }
  }
}
