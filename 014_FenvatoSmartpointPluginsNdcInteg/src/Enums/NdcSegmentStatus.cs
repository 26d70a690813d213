namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums
{
  /// <summary>
  /// How far a booking's air segments are airline-direct (NDC) content. The toolbar button shows a ticketing
  /// status from AllContainedInNdc up, so a found segment, with or without a schedule change, ranks above it.
  /// </summary>
  public enum NdcSegmentStatus
  {
    NotFound,
    AllContainedInNdc,
    Found,
    FoundWithScheduleChange,
  }
}
