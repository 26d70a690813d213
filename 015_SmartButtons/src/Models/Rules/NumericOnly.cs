/*
 * Passes input made only of digits; null or empty input passes.
 */
using System.Linq;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class NumericOnly : IRule
    {
        public NumericOnly()
        {
            IsValid = true;
            ErrorMessage = "Only digits are allowed here";
        }

        public NumericOnly(string error)
        {
            IsValid = true;
            ErrorMessage = error;
        }

        public string ErrorMessage { get; set; }
        public bool IsValid { get; private set; }

        public void Validate(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                IsValid = true;
                return;
            }

            var chars = input.ToCharArray();

            // char.IsDigit rejects signs and separators, so "-5" and "1.5" fail. It also accepts
            // decimal digits from other Unicode scripts.
            IsValid = chars.All(char.IsDigit);
        }
    }
}
