// Stand-in for WPF's validation result (System.Windows.Controls.ValidationResult): the plain outcome that
// part 008's control view models return from Validate(); no binding or UI.
namespace System.Windows.Controls
{
    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent)
        {
            IsValid = isValid;
        }

        public static ValidationResult ValidResult { get; } = new ValidationResult(true, null);

        public bool IsValid { get; }
    }
}
