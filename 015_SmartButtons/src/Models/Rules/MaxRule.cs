/*
 * Limits input to at most Max characters; null or empty input always passes.
 */
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class MaxRule : IRule
    {
        public string ErrorMessage { get; set; }
        public bool IsValid { get; private set; }
        public int Max { get; }

        public MaxRule(int max)
        {
            Max = max;
            IsValid = true;
            ErrorMessage = $"Maximum length for this field is {max}";
        }
        public MaxRule(int max, string error)
        {
            Max = max;
            IsValid = true;
            ErrorMessage = error;
        }

        public void Validate(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                IsValid = true;
                return;
            }
            // Example: with Max 5, "abcde" passes and "abcdef" fails. Length counts UTF-16 code
            // units.
            IsValid = input.Length <= Max;
        }
    }
}
