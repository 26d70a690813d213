/*
 * Actions applied to a field's behaviour: show, enable, hide or disable.
 */
namespace SmartButtons.Models.DynamicWindow
{
    public enum FieldBehaviourAction
    {
        Visible,
        Enable,
        Hide,
        Disable
    }
}
