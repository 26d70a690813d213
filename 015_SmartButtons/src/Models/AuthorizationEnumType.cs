/*
 * Authorization kinds; Unknown comes first and so is the default value 0.
 */
namespace SmartButtons.Models
{
    public enum AuthorizationEnumType
    {
        Unknown,
        Basic,
        HeaderKey,
        Anonymous
    }
}
