/*
 * Declares an internal class that has no members and holds no state.
 */
namespace SmartButtons.Models
{
    class ModelClass
    {
    }
}
