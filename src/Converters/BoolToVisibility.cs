/*
 * Shows an element when a bound bool is true and otherwise hides it, choosing between Hidden and
 * Collapsed by the converter parameter; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class BoolToVisibility : IValueConverter {
        static BoolToVisibility() {
            Instance = new BoolToVisibility();
        }

        public static BoolToVisibility Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Parameter "Hide" keeps the layout space with Hidden; any other parameter, including
            // none, gives Collapsed. Non-bool values keep this default, so false with "Hide"
            // yields Hidden.
            Visibility result = (string)parameter == "Hide" ? Visibility.Hidden : Visibility.Collapsed;
            if (value is Boolean) {
                bool val = (bool)value;
                if (val) {
                    result = Visibility.Visible;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }
}
