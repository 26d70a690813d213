/*
 * Pairs one string with one bool, both plain properties with no change notification.
 */
namespace SmartButtons.Models
{
    public class BoolVsStringPair
    {
        public string stringVar { get; set; }
        public bool boolVar { get; set; }
    }
}
