/*
 * Passes input that parses as a number no smaller than Min. Input that does not parse fails, and
 * empty input passes, so this rule alone does not make a field required.
 */
using System.Globalization;
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class MinNumberValue : IRule
    {
        public string ErrorMessage { get; set; }
        public bool IsValid { get; private set; }
        public double Min { get; }

        public MinNumberValue(double min)
        {
            Min = min;
            IsValid = true;
            ErrorMessage = $"Minimum numeric value is {min}";
        }

        public MinNumberValue(double min, string error)
        {
            Min = min;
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
            // Parsing uses en-GB with NumberStyles.Any whatever the current culture. With Min 10,
            // "9.5" fails and "1,000" passes as 1000.
            var isParsable = double.TryParse(input, NumberStyles.Any, CultureInfo.GetCultureInfo("en-GB"), out var num);
            if (isParsable)
            {
                IsValid = num >= Min;
            }
            else
            {
                IsValid = false;
            }
        }
    }
}
