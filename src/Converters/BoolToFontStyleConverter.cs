/*
 * Maps a bool to an italic or normal font style and a style back to a bool; the static constructor
 * builds the one shared instance exposed through Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(bool), typeof(FontStyle))]
    class BoolToFontStyleConverter : IValueConverter {
        static BoolToFontStyleConverter() {
            Instance = new BoolToFontStyleConverter();
        }

        public static BoolToFontStyleConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return (bool)value ? FontStyles.Italic : FontStyles.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Any style other than Normal counts as true, so Oblique also converts back to true.
            return ((FontStyle)value != FontStyles.Normal);
        }

    }
}
