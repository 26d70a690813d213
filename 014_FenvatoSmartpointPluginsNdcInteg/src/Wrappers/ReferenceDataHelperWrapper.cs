using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers
{
  /// <summary>
  /// Wrapper class for  Reference Data Helper to help with testability.
  /// </summary>
  public class ReferenceDataHelperWrapper : IReferenceDataHelperWrapper
  {
    /// <summary>
    /// Web request wrapper for client operations.
    /// </summary>
    private readonly IWebRequestWrapper _webRequestWrapper;

    /// <summary>
    /// Gets or sets carrier list from reference data.
    /// </summary>
    public static List<string> NdcCarrierList { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceDataHelperWrapper" /> class.
    /// </summary>
    /// <param name="webRequestWrapper">Web request wrapper for client operations.</param>
    public ReferenceDataHelperWrapper(IWebRequestWrapper webRequestWrapper)
    {
      _webRequestWrapper = webRequestWrapper;
    }

    /// <summary>
    /// Gets NDC airline carriers list from reference data.
    /// </summary>
    /// <returns>Carrier list.</returns>
    public List<string> GetNdcCarrierList()
    {
      // Return stored carrier list if it exists.
      if (NdcCarrierList != null && NdcCarrierList.Any())
      {
        return NdcCarrierList;
      }

      // We don't have the carrier list stored, clear the list to be safe and get updated data.
      NdcCarrierList = new List<string>();

      // Get a client request ready to send.
      WebRequest carriersRequest = _webRequestWrapper.Create(Settings.Default.NdcCarrierUrlEndpoint, HttpMethods.Get);
      
      // Get reference data carrier list response.
      HttpWebResponse carriersResponse = _webRequestWrapper.GetResponse(carriersRequest, Settings.Default.BrowserId);

      // Parse response.
      if (carriersResponse != null)
      {
        // Stream response.
        using (StreamReader streamReader = new StreamReader(carriersResponse.GetResponseStream()))
        {
          try
          {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();

            // Deserialize response to NdcCarrier object array.
            NdcCarrier[] model = null;
            // An empty body is skipped, which leaves the list empty instead of failing to
            // deserialize.
            if (streamReader.Peek() > -1)
            {
              model = javaScriptSerializer.Deserialize<NdcCarrier[]>(streamReader.ReadToEnd());
            }

            // Update the list.
            if (model != null && model.Length != 0)
            {
              foreach (NdcCarrier ndcCarrier in model)
              {
                // Codes are added as they are; null and duplicate codes are not filtered.
                NdcCarrierList.Add(ndcCarrier.Code);
              }
            }
          }
          catch (ArgumentException)
          {
            // Malformed JSON raises ArgumentException, and whatever was added before the failure
            // is returned.
            return NdcCarrierList;
          }
        }
      }

      return NdcCarrierList;
    }
  }
}
