/*
 * Hides an element while a bound diagram name is empty and shows it otherwise; only one-way
 * conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {

    [ValueConversion(typeof(String), typeof(Visibility))]
    class DiagramNameToVisibilityConverter : IValueConverter {
        static DiagramNameToVisibilityConverter() {
            Instance = new DiagramNameToVisibilityConverter();
        }

        public static DiagramNameToVisibilityConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            Visibility visibility = Visibility.Visible;
            // Null and empty strings both give Collapsed, which frees the layout space;
            // whitespace-only text counts as a name and stays visible. A non-string value throws
            // on the cast.
            if (string.IsNullOrEmpty((string)value)) {
                visibility = Visibility.Collapsed;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
