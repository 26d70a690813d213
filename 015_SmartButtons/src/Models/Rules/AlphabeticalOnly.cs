/*
 * Passes input made only of letters. Null or empty input passes, and IsValid starts true until
 * Validate runs.
 */
using System.Linq;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class AlphabeticalOnly : IRule
    {
        public AlphabeticalOnly()
        {
            IsValid = true;
            ErrorMessage = "Letters only are allowed here";
        }

        public AlphabeticalOnly(string error)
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

            // char.IsLetter accepts any Unicode letter, so "Zoë" passes, while "ab1" or "a b"
            // fails.
            IsValid = chars.All(char.IsLetter);
        }
    }
}
