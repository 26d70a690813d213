namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums
{
  /// <summary>
  /// How far a booking's air segments are airline-direct (NDC) content; later values rank higher.
  /// </summary>
  public enum NdcSegmentStatus
  {
    NotFound,
    Found,
    FoundWithScheduleChange,
    AllContainedInNdc,
  }
}
