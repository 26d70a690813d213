/*
 * Ways to match a command; only the two multiword members carry Description text.
 */
using System.ComponentModel;

namespace SmartButtons.Models
{
    public enum CommandMatchType
    {
        Equal,
        [Description("Starts with")]
        StartsWith,
        [Description("Ends with")]
        EndsWith,
        Contains,
        RegEx
    }
}
