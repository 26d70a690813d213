namespace SmartButtons.Models.DynamicWindow
{
    /// <summary>
    /// The field part that GetValue returns.
    /// </summary>
    public enum EnumFieldProperty
    {
        Value,
        Default = Value,
        Content = Value,
        Comment,
        Element
    }
}
