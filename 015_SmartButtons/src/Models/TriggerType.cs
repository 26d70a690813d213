/*
 * Events that can fire a trigger, each with display text in a Description attribute. Select, shown
 * as "-SELECT-", is value 0 and the default.
 */
using System.ComponentModel;

namespace SmartButtons.Models
{
    public enum TriggerType
    {
        [Description("-SELECT-")]
        Select,

        [Description("Terminal command")]
        TerminalCommand,

        [Description("End transaction")]
        EndTransaction,

        [Description("Open new Booking File")]
        OpenBookingFile,

        [Description("On terminal response")]
        TerminalResponse,
        
        [Description("On SB loaded")]
        OnSbLoaded
    }
}
