/*
 * Converts between a font size and its index in the FontSizes helper's list, with fallbacks in
 * both directions when a lookup fails.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tumbleweed.Helpers;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Double), typeof(Int32))]
    class FontSizeIndexConverter : IValueConverter {
        static FontSizeIndexConverter() {
            Instance = new FontSizeIndexConverter();
        }

        public static FontSizeIndexConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = FontSizes.GetIndexBySize((Double)value);
            // A size not found in the list selects index 0.
            if (!result.HasValue) {
                result = 0;
            }

            return result.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = FontSizes.GetSizeByIndex((int)value);
            if (!result.HasValue) {
                // An unknown index falls back to size 1.0, and the nullable result is boxed as a
                // plain double.
                result = 1.0;
            }

            return result;
        }
    }
}
