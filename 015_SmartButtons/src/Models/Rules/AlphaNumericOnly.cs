/*
 * Passes input made only of letters and digits. Null or empty input passes, and IsValid starts
 * true until Validate runs.
 */
using System.Linq;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class AlphaNumericOnly : IRule
    {
        public AlphaNumericOnly()
        {
            IsValid = true;
            ErrorMessage = "Letters and digits only are allowed here";
        }

        public AlphaNumericOnly(string error)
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

            // char.IsLetterOrDigit accepts Unicode letters and digits, so "é9" passes, while a
            // space or a hyphen fails.
            IsValid = chars.All(char.IsLetterOrDigit);
        }
    }
}
