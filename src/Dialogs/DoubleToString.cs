/*
 * Shows a double through ToString, which uses the thread's current culture rather than the binding
 * culture. Edited text goes back through FloatingPointNumberStringConverter to fix the decimal
 * separator and is then parsed with the binding culture's number format.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Tumbleweed.Converters;

namespace Tumbleweed.Dialogs
{
    [ValueConversion(
      typeof(double),
      typeof(string)
      )]
    class DoubleToString : IValueConverter
    {
        public static DoubleToString Instance
        {
            get;
            private set;
        } = new DoubleToString();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here.
            return value.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The text is read back as the number shown, e.g. "1,5" or "1.5" becomes 1.5.
            return double.Parse((string)FloatingPointNumberStringConverter.Instance.Convert(value, null, null, culture), culture.NumberFormat);
        }
    }
}
