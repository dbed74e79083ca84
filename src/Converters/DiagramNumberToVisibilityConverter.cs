/*
 * Shows an element only when the two integers supplied by a multi-binding are equal, and collapses
 * it otherwise; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {

    [ValueConversion(typeof(Int32), typeof(Visibility))]
    class DiagramNumberToVisibilityConverter : IMultiValueConverter {
        static DiagramNumberToVisibilityConverter() {
            Instance = new DiagramNumberToVisibilityConverter();
        }

        public static DiagramNumberToVisibilityConverter Instance { get; private set; }

        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture) {
            // Collapsed is the default, so mismatched numbers such as 2 and 5 collapse the
            // element, while equal ones such as 4 and 4 show it. At least two values are needed,
            // since both indexes are read.
            Visibility visibility = Visibility.Collapsed;
            // Both values must be ints. Before bindings resolve, WPF passes
            // DependencyProperty.UnsetValue, which leaves the result collapsed.
            if (values[0] is int diagramNumber && values[1] is int number && number == diagramNumber) {
                visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
