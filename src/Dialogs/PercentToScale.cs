/*
 * Shows a scale factor as a percentage and turns edited percent text back into a scale. For
 * example, 0.75 is displayed as 75.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Tumbleweed.Dialogs {
    [ValueConversion(
       typeof(string),
       typeof(double)
       )]
    class PercentToScale : IValueConverter
    {
        public static PercentToScale Instance
        {
            get;
            private set;
        } = new PercentToScale();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; any other type throws on unboxing.
            return (double)value * 100;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses percent text through DoubleToString and divides it back to a scale, e.g. "80"
            // becomes 0.8.
            return (double)DoubleToString.Instance.ConvertBack(value, targetType, parameter, culture) / 100;
        }
    }
}
