/*
 * Builds the line segments of an outline from a ContentPresenter's rendered size, with the
 * bottom-right corner cut off diagonally; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Tumbleweed.Converters {
    class ContentToPathConverter : IValueConverter {
        static ContentToPathConverter() {
            Instance = new ContentToPathConverter();
        }

        public static ContentToPathConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // 4 is only the starting capacity, sized for the four segments added below.
            PathSegmentCollection points = new PathSegmentCollection(4);
            ContentPresenter cp = (ContentPresenter)value;
            Double height = cp.ActualHeight;
            Double width = cp.ActualWidth;
            // Segments run along the bottom, across a diagonal 9 units on each axis, and up the
            // right side; width 100 and height 30 give (1,30), (91,30), (100,21), (100,1).
            // ActualWidth and ActualHeight are 0 before layout.
            points.Add(new LineSegment(new Point(1, height), true));
            points.Add(new LineSegment(new Point(width - 9, height), true));
            points.Add(new LineSegment(new Point(width, height - 9), true));
            points.Add(new LineSegment(new Point(width, 1), true));
            return points;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
