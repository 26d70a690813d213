// Stand-in for the host's decode section of an availability line (details shown under the line).
using System.Collections.Generic;

namespace Fenvato.Smartpoint.AirAvailability.Module.Std.Models
{
    public class DecodeSectionModel
    {
        public bool IsVisible { get; set; }

        public List<string> Lines { get; } = new List<string>();
    }
}
