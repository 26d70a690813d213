/*
 * Validation rule contract: Validate takes a string; IsValid is read-only, ErrorMessage settable.
 */
namespace SmartButtons.Interfaces
{
    public interface IRule
    {
        string ErrorMessage { get; set; }
        bool IsValid { get; }
        void Validate(string input);
    }
}
