/*
 * Copies a bound list of points, in the same order, into a WPF PointCollection for drawing a
 * connection line; conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(List<Point>), typeof(PathSegmentCollection))]
    class ConnectionPathConverter : IValueConverter {
        static ConnectionPathConverter() {
            Instance = new ConnectionPathConverter();
        }

        public static ConnectionPathConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The cast requires a List<Point>; an empty list yields an empty collection.
            List<Point> points = (List<Point>)value;
            PointCollection line = new PointCollection();
            foreach (var point in points) {
                line.Add(point);
            }
            return line;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
