namespace SmartButtons.Models
{
    /// <summary>
    /// Special controls that act on the dialog, not on a value.
    /// </summary>
    public enum ControlType
    {
        Exit,
        BookingFileBrowser
    }
}
