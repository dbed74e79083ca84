/*
 * Validation rule that accepts any string that parses as a float in either the supplied culture or
 * the invariant culture. Null, empty and non-string values all pass.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Tumbleweed.ValidationRules
{
    class FloatValueValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;
            string str = value as string;
            float val;

            // The caller's culture is tried first and the invariant culture second, so under a
            // culture with a comma decimal separator both "1,5" and "1.5" pass. Only text that
            // fails both parses gets the error.
            if (str != null
                && !string.IsNullOrEmpty(str)
                && !float.TryParse(str, NumberStyles.Float, cultureInfo.NumberFormat, out val)
                && !float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out val))
            {
                result = new ValidationResult(false, "Недопустимое число");
            }

            return result;
        }
    }
}
