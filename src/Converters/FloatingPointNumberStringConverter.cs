/*
 * Passes a number's text through Utils.ReplaceNumberDecimalSeparator in both directions, using the
 * binding culture, so one conversion serves both display and editing. The static constructor
 * builds the single shared Instance, which DoubleToString also calls directly. A value that is not
 * a string reaches the helper as null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tumbleweed.Helpers;

namespace Tumbleweed.Converters {
    [ValueConversion(
       typeof(string),
       typeof(string)
       )]
    class FloatingPointNumberStringConverter: IValueConverter
    {
        public static FloatingPointNumberStringConverter Instance
        {
            get;
            private set;
        }
        static FloatingPointNumberStringConverter()
        {
            Instance = new FloatingPointNumberStringConverter();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.ReplaceNumberDecimalSeparator(value as string, culture);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            return Utils.ReplaceNumberDecimalSeparator(value as string, culture);
        }
    }
}
