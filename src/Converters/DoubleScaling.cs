/*
 * Scales a bound double by a percentage given as the converter parameter string; conversion back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Double), typeof(Double))]
    class DoubleScaling : IValueConverter {
        static DoubleScaling() {
            Instance = new DoubleScaling();
        }

        public static DoubleScaling Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            try {
                // The parameter is parsed with the binding culture and then divided by 100, so
                // value 200 with "75" gives 150. A missing or non-numeric parameter throws and is
                // caught below.
                return (double)value * (Double.Parse((string)parameter, culture.NumberFormat) / 100);
            } catch (Exception ex) {
                // Any failure shows the stack trace in an error box and returns null to the
                // binding.
                MessageBox.Show(ex.StackTrace, ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
