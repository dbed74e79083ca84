/*
 * Maps an index to a dash pattern from the DashStyles helper, and maps a DoubleCollection back to
 * its index.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Tumbleweed.Helpers;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Int32), typeof(DoubleCollection))]
    class IndexToDashStyleConverter : IValueConverter {
        static IndexToDashStyleConverter() {
            Instance = new IndexToDashStyleConverter();
        }

        public static IndexToDashStyleConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Convert passes the index on without a fallback, so whatever the helper returns for
            // it reaches the target.
            return Helpers.DashStyles.GetDashStyleByIndex((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = Helpers.DashStyles.GetIndexByDashStyle((DoubleCollection)value);
            // A dash pattern that the helper does not recognize converts back to index 0.
            if (!result.HasValue) {
                result = 0;
            }

            return result.Value;
        }
    }
}
