// Stand-in for the host's PnrAssist designer enums. Where callers use two names for one kind, they are one value.
namespace Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer
{
    public enum eGroupType
    {
        Unknown, Controls, Remarks, Accounting, CreateGroup, SelectGroup, SambaSelectGroup,
        Air, Hotel, Car, Sur, Tur, NA, Truck, Train,
        AirSegments = Air, HotelSegments = Hotel, CarSegments = Car, SurSegments = Sur, TurSegments = Tur,
        Passenger = 20, Pax = Passenger, Ticket, Ticketing = Ticket,
        FiledFare, FormOfPayment, Snapshot, Xpath, AnyFieldDate, SessionGroup, StatefulContext, ReceivedFrom, WatermarkOnly, CodeSnippet,
        Default, FullLine, Banking, Tax, TicketPayment, Tour, TourDetails, PnrElement, Empty, Separator
    }

    public enum eControlType
    {
        None, TextBox, Dropdown, Empty, Calendar, CheckBox, LabelText, RadioGroup, Staticontext, GridView,
        Textbox = TextBox, BlankSpace = Empty
    }

    public enum eTextboxType
    {
        Textbox, ReadOnlyTextbox, ComboBoxEditable, WebServicesResults, Password, FormatTextbox,
        AutocompleteTextbox = WebServicesResults
    }

    public enum eOperatorType
    {
        Contains, StartsWith, EndsWith, Is, IsNot, DoesNotContains,
        StartWith = StartsWith, EndWith = EndsWith, EqualTo = Is, NotEqualTo = IsNot
    }

    public enum eOperationType
    {
        Collapsed, Disabled, Erase
    }
}
