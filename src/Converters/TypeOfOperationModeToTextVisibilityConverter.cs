using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Converters {
    /// <summary>
    /// Hides the text only in the Editing mode; every other mode shows it. Hidden keeps the
    /// layout space, so nothing shifts when the mode changes.
    /// </summary>
    [ValueConversion(typeof(TypeOfOperationMode), typeof(Visibility))]
    class TypeOfOperationModeToTextVisibilityConverter : IValueConverter {
        static TypeOfOperationModeToTextVisibilityConverter() {
            Instance = new TypeOfOperationModeToTextVisibilityConverter();
        }

        public static TypeOfOperationModeToTextVisibilityConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The unboxing cast throws if the binding delivers null or a value of another type.
            return (TypeOfOperationMode)value == TypeOfOperationMode.Editing
                ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
