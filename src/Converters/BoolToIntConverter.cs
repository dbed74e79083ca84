/*
 * Converts a bool to 1 or 0 and an int back to a bool, through a single shared instance built in
 * the static constructor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(bool), typeof(int))]
    class BoolToIntConverter : IValueConverter {
        static BoolToIntConverter() {
            Instance = new BoolToIntConverter();
        }

        public static BoolToIntConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return ((bool)value == true) ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Every nonzero int converts back to true, negative ones included: 2 or -1 give true,
            // and 0 gives false.
            return ((int)value == 0) ? false : true;
        }
        
    }
}
