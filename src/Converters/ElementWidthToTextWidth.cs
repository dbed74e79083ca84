/*
 * Narrows a bound element width by a fixed 25 units to size the text inside it; conversion back is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Double), typeof(Double))]
    class ElementWidthToTextWidth : IValueConverter {
        static ElementWidthToTextWidth() {
            Instance = new ElementWidthToTextWidth();
        }

        public static ElementWidthToTextWidth Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // No lower bound is applied: a width of 100 gives 75, and a width of 20 gives -5.
            return (double)value - 25;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
