/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace SmartButtons.View
{
    public class ValidationResultsTemplate
    {
        public ValidationResultsTemplate()
        {
        }
    }
}
