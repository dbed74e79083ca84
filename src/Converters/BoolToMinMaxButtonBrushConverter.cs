/*
 * Picks a brush from application resources by a bool: true selects one named brush and false the
 * disabled-button foreground brush. Only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Boolean), typeof(Brush))]
    class BoolToMinMaxButtonBrushConverter : IValueConverter {
        static BoolToMinMaxButtonBrushConverter() {
            Instance = new BoolToMinMaxButtonBrushConverter();
        }

        public static BoolToMinMaxButtonBrushConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            Brush brushResult = null;
            // Non-bool input, such as an unset binding value, skips the lookup and yields null.
            if (value is Boolean) {
                bool val = (bool)value;
                string resource = val ? "TumbleweedNormalRealDataTypeConnectorStrokeBrush" : "TumbleweedDisabledButtonForegroundBrush";
                // FindResource searches from the application level and throws if the key is
                // absent; the cast requires the resource to be a SolidColorBrush.
                brushResult = (SolidColorBrush)Application.Current.FindResource(resource);
            }
            return brushResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
