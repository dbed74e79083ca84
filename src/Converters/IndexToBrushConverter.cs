/*
 * Maps a palette index to a brush through the Colors helper, and maps a SolidColorBrush back to
 * its index.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Tumbleweed.Helpers;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(int), typeof(Brush))]
    class IndexToBrushConverter : IValueConverter {
        static IndexToBrushConverter() {
            Instance = new IndexToBrushConverter();
        }

        public static IndexToBrushConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Convert passes the index on without a fallback, so whatever the helper returns for
            // it goes to the target.
            return Helpers.Colors.GetBrushByIndex((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = Helpers.Colors.GetIndexByBrush((SolidColorBrush)value);
            // A brush that is not in the palette converts back to index 0.
            if (!result.HasValue) {
                result = 0;
            }

            return result.Value;
        }
    }
}
