/*
 * Turns a double into a Thickness that applies it to one side or to all sides, chosen by the
 * converter parameter; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Double), typeof(Thickness))]
    class DoubleToThicknessConverter : IValueConverter {
        static DoubleToThicknessConverter() {
            Instance = new DoubleToThicknessConverter();
        }

        public static DoubleToThicknessConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Thickness is a struct, so the setters below change this local copy before it is
            // boxed for return.
            var result = new Thickness(0, 0, 0, 0);
            double val = (Double)value;
            // Parameters must match exactly: "Left", "Top", "Right", "Bottom" or "All". 5 with
            // "Top" gives (0,5,0,0); any other parameter returns a zero thickness.
            if ((string)parameter == "Left") {
                result.Left = val;
            } else if ((string)parameter == "Top") {
                result.Top = val;
            } else if ((string)parameter == "Right") {
                result.Right = val;
            } else if ((string)parameter == "Bottom") {
                result.Bottom = val;
            } else if ((string)parameter == "All") {
                result.Left = val;
                result.Top = val;
                result.Right = val;
                result.Bottom = val;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
