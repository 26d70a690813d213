/*
 * Comparison operators for field conditions, covering equality, text, emptiness, numeric ordering
 * and regular expressions.
 */
namespace SmartButtons.Models.DynamicWindow
{
public enum FieldOperatorType
{
    Equals,
    NotEquals,
    Contains,
    NotContains,
    StartsWith,
    EndsWith,
    IsEmpty,
    IsNotEmpty,
    IsBiggerThan,
    IsSmallerThan,
    IsBiggerThanOrEqualTo,
    IsSmallerThanOrEqualTo,
    IsRegexMatch
}
}
