using System.Collections.Generic;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Reference data of the airline-direct (NDC) service.
  /// </summary>
  public interface IReferenceDataHelperWrapper
  {
    List<string> GetNdcCarrierList();
  }
}
