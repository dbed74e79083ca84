/*
 * Maps an index to a line thickness through the LineThickness helper, and maps a thickness back to
 * its index, with fallbacks on both sides.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Int32), typeof(Double))]
    class IndexToLineThicknessConverter : IValueConverter {
        static IndexToLineThicknessConverter() {
            Instance = new IndexToLineThicknessConverter();
        }

        public static IndexToLineThicknessConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = Helpers.LineThickness.GetThicknessByIndex((int)value);
            if (!result.HasValue) {
                // An unknown index yields thickness 1.0, and the nullable result is boxed as a
                // plain double.
                result = 1.0;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = Helpers.LineThickness.GetIndexByThickness((double)value);
            if (!result.HasValue) {
                // A thickness that is not in the helper's list converts back to index 0.
                result = 0;
            }

            return result.Value;
        }
    }
}
