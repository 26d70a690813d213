/*
 * Passes input that matches RegExPattern; empty input passes without the pattern being checked.
 */
using System.Text.RegularExpressions;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class RegExRule : IRule
    {
        public string ErrorMessage { get; set; }
        public bool IsValid { get; private set; }
        public string RegExPattern { get; set; }

        public RegExRule(string pattern)
        {
            RegExPattern = pattern;
            IsValid = true;
            ErrorMessage = "Validation failed for pattern [" + pattern + "]";
        }

        public RegExRule(string pattern, string error)
        {
            RegExPattern = pattern;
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
            // Regex.IsMatch finds a match anywhere in the input, so the pattern "[0-9]" accepts
            // "a1b"; only anchors such as ^ and $ force a match on the whole text. An invalid
            // pattern throws here.
            IsValid = Regex.IsMatch(input, RegExPattern);
        }
    }
}
