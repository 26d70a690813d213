/*
 * Passes input that parses as a number no greater than Max. Empty input passes and input that does
 * not parse fails.
 */
using System.Globalization;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class MaxNumberValue : IRule
    {
        public string ErrorMessage { get; set; }
        public bool IsValid { get; private set; }
        public double Max { get; }

        public MaxNumberValue(double max)
        {
            Max = max;
            IsValid = true;
            ErrorMessage = $"Maximum numeric value is {max}";
        }
        public MaxNumberValue(double max, string error)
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

            // Parsing uses en-GB with NumberStyles.Any whatever the current culture, so "1,234.5"
            // reads as 1234.5. With Max 1000 that input fails, while "999" passes.
            bool isParsable = double.TryParse(input, NumberStyles.Any, CultureInfo.GetCultureInfo("en-GB"), out var num);
            if (isParsable)
            {
                IsValid = num <= Max;
            }
            else
            {
                IsValid = false;
            }
        }
    }
}
