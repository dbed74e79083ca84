/*
 * Validation rule that rejects a signal name when it is null, empty or contains a comma.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Tumbleweed.ValidationRules
{
    class SignalNameValidationRule : ValidationRule
    {
        private static readonly string errorMessage =
            "Название сигнала не должно быть пустым\nи не должно содержать запятых.";

        public override ValidationResult Validate(object value,
                                                  CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;

            // A comma anywhere fails the name, for example "A,B". A name made only of spaces, such
            // as " ", passes because the empty check is IsNullOrEmpty.
            if ((string.IsNullOrEmpty((string)value))
                || (((string)value).IndexOf(',') >= 0))
            {
                result = new ValidationResult(false, errorMessage);
            }

            return result;
        }
    }
}
