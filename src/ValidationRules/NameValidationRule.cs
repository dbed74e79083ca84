/*
 * Validation rule for names with two switches. By default it rejects null or empty text and allows
 * spaces.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace Tumbleweed.ValidationRules
{
    class NameValidationRule : ValidationRule
    {
        /// <summary>
        /// When this is true, null or empty text gets past the first check.
        /// </summary>
        public bool AllowEmpty { get; set; } = false;

        public bool AllowWhiteSpace { get; set; } = true;

        public override ValidationResult Validate(object value,
                                                  CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;

            string str = (string)value;

            if (!AllowEmpty && string.IsNullOrEmpty(str))
            {
                result = new ValidationResult(false,
                                              "Это поле не должно быть пустым.");
            }
            else if (!AllowWhiteSpace && str.IndexOf(' ') >= 0)
            {
                result = new ValidationResult(false,
                                              "В имени не должно быть пробелов.");
            }

            return result;
        }
    }
}
