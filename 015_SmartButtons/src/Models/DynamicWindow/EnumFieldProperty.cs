/*
 * Which property of a field GetValue returns: value, comment or element.
 */
namespace SmartButtons.Models.DynamicWindow
{
    public enum EnumFieldProperty
    {
        Value,
        Comment,
        Element
    }
}
