/*
 * Validation rule that reports an error when a non-empty string fails int.Parse. Null, empty and
 * non-string values pass.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace Tumbleweed.ValidationRules
{
    class IntegerValueValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
                                                  CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;

            try
            {
                string str = value as string;
                if (str != null && !string.IsNullOrEmpty(str))
                {
                    // The parsed value is thrown away because only the exception matters.
                    // Out-of-range text such as 3000000000 raises OverflowException and non-digit
                    // text raises FormatException, and both end up in the catch.
                    int.Parse(str);
                }
            }
            catch (Exception)
            {
                result = new ValidationResult(false, "Недопустимое число");
            }

            return result;
        }
    }
}
