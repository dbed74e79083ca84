/*
 * Turns a functional element's data type and the current operation mode into a Visibility for a
 * multi-binding that supplies exactly these two values. Nothing else is read, and ConvertBack is
 * not supported, so the binding must be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Tumbleweed.FunctionalElements;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Converters
{
    [ValueConversion(
       typeof(TypeOfOperationMode),
       typeof(Visibility)
       )]
    [ValueConversion(
       typeof(FunctionalElement.DataType),
       typeof(Visibility)
       )]
    class TypeOfOperationModeAndDataTypeToVisibilityConverter : IMultiValueConverter
    {
        public static TypeOfOperationModeAndDataTypeToVisibilityConverter Instance
        {
            get;
            private set;
        }
        static TypeOfOperationModeAndDataTypeToVisibilityConverter()
        {
            Instance = new TypeOfOperationModeAndDataTypeToVisibilityConverter();
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the DataType and values[1] the mode. Both are unboxed directly, so
            // a null or any other type in either slot, such as an unresolved binding value, throws
            // instead of producing a Visibility.
            var dataType = (FunctionalElement.DataType)values[0];
            var mode = (TypeOfOperationMode)values[1];

            Visibility result = Visibility.Hidden;

            // Visible only for Boolean data when the mode is not Editing; every other combination
            // stays Hidden.
            if ((mode != TypeOfOperationMode.Editing) && (dataType == FunctionalElement.DataType.Boolean))
                result = Visibility.Visible;

            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
