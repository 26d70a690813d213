namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums
{
  /// <summary>
  /// The status of an airline-direct (NDC) booking shown on its toolbar button.
  /// </summary>
  public enum NdcBookingStatus
  {
    Invalid,
    NoSegments,
    Ticketed,
    NotTicketed,
    ScheduleChange,
  }
}
