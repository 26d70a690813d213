/*
 * Kinds of change passed to SetControlState; IsLoading is the default 0.
 */
namespace SmartButtons.Models
{
    public enum BehaviorChangeType
    {
        IsLoading,
        ControlStateChanged,
        LostFocus,
        TextChanged
    }
}
