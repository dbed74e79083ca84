/*
 * Decides whether a switch contact is drawn from two bound values, a state string first and the
 * element second. A DiagramNCSwitchViewModel is Visible at state zero and Hidden at any other
 * integer state, and any other element gets the opposite result.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Converters {
    [ValueConversion(
       typeof(string),
       typeof(Visibility)
       )]
    class SwitchStateToContactVisibilityConverter: IMultiValueConverter
    {
        public static SwitchStateToContactVisibilityConverter Instance
        {
            get;
            private set;
        }
        static SwitchStateToContactVisibilityConverter()
        {
            Instance = new SwitchStateToContactVisibilityConverter();
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = values[1] is DiagramNCSwitchViewModel ? Visibility.Visible: Visibility.Hidden;
            // Any failure inside the try keeps the state-zero result: a state that is not a
            // string, is null, or is not an integer. For example, "abc" on a
            // DiagramNCSwitchViewModel gives Visible.
            try
            {
                if (int.Parse((string)values[0]) != 0)
                    result = values[1] is DiagramNCSwitchViewModel ? Visibility.Hidden : Visibility.Visible;
            }
            catch { }
            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
