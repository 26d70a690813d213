/*
 * Joins between conditions: And or Or, with Blank as the default 0.
 */
namespace SmartButtons.Models.DynamicWindow
{
    public enum ConditionOperatorType
    {
        Blank,
        And,
        Or
    }
}
