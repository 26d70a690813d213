/*
 * Carries which control changed, by type and id, with its data and the kind of behaviour change.
 */
using SmartButtons.Models.DynamicWindow;

namespace SmartButtons.Models
{
    public class BehaviourChangeArgs
    {
        public EnumFieldType ControlType { get; set; }
        public string ControlId { get; set; }
        public object ControlData { get; set; }
        public BehaviorChangeType BehaviourChangeType { get; set; }
    }
}
