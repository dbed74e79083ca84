/*
 * Validation rule that passes only when the value's text parses as an integer from 2 to 9
 * inclusive.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Tumbleweed.ValidationRules
{
    class NumberOfInputsValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
                                                  CultureInfo cultureInfo)
        {
            // The result starts as the range error and becomes valid only when parsing and both
            // bounds succeed. So "abc", "1" and "10" all keep the error, while "2" and "9" pass.
            ValidationResult result = new ValidationResult(
                                          false,
                                          "Число должно быть в диапазоне от 2 до 9");

            int numberOfInputs;
            if (int.TryParse(value.ToString(), out numberOfInputs)
                && numberOfInputs > 1
                && numberOfInputs < 10)
            {
                result = ValidationResult.ValidResult;
            }

            return result;
        }
    }
}
