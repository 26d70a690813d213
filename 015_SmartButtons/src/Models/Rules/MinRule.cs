/*
 * Requires at least Min characters. Null or empty input passes, so with Min 3 the rule accepts ""
 * but rejects "ab".
 */
using SmartButtons.Interfaces;

namespace SmartButtons.Models.Rules
{
    public class MinRule : IRule
    {
        public string ErrorMessage { get; set; }
        public bool IsValid { get; private set; }
        public int Min { get; }

        public MinRule(int min)
        {
            Min = min;
            IsValid = true;
            ErrorMessage = $"Minimum length for this field is {min}";
        }

        public MinRule(int min, string error)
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
            IsValid = input.Length >= Min;
        }
    }
}
