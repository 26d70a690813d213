/*
 * A validation rule that fails on null, empty or whitespace-only input. It starts valid, so a
 * field reads as valid until Validate is first called.
 */
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class RequireRule : IRule
    {
        public RequireRule()
        {
            IsValid = true;
            ErrorMessage = "This field is required";
        }
        public RequireRule(string error)
        {
            IsValid = true;
            ErrorMessage = error;
        }
        public string ErrorMessage { get; set; }

        public bool IsValid { get; private set; }

        public void Validate(string input)
        {
            IsValid = (!string.IsNullOrWhiteSpace(input));
        }
    }
}
