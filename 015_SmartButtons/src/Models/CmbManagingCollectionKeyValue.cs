/*
 * Which parts of a key/value element to use; explicit values 0 to 3, ValueKey default.
 */
using System.ComponentModel;

namespace SmartButtons.Models
{
    public enum CmbManagingCollectionKeyValue
    {
        [Description("Value/Key")]
        ValueKey =0,
        [Description("Value")]
        Value=1,
        [Description("Key")]
        Key=2,
        [Description("None")]
        None=3
    }
}
