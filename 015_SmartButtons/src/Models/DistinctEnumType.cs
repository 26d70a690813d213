using System.ComponentModel;

namespace SmartButtons.Models
{
    /// <summary>
    /// The Description texts are shown to users; the no-break spaces keep their words together when
    /// the text wraps.
    /// </summary>
    public enum DistinctEnumType
    {
        [Description("No filter")]
        NoFilter,

        [Description("Element (filter out duplicate elements -in\u00A0case of Key**Value collection compare entire elements)")]
        Element,

        [Description("Value (in case of Value**Key collections filter out\u00A0elements\u00A0that has the same Value)")]
        Value,

        [Description("Key (in case of Value**Key collections\u00A0filter out\u00A0elements\u00A0that has the same Key)")]
        Key
    }
}
