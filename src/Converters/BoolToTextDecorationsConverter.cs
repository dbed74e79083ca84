/*
 * Turns a bool into a text decoration collection and reads one back: true yields a collection
 * holding the underline, false an empty one, and the reverse scans for any underline entry.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(Boolean), typeof(TextDecorationCollection))]
    class BoolToTextDecorationsConverter : IValueConverter {
        static BoolToTextDecorationsConverter() {
            Instance = new BoolToTextDecorationsConverter();
        }

        public static BoolToTextDecorationsConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A fresh collection is built on each call, and false leaves it empty rather than
            // null, so the target then shows no decorations.
            TextDecorationCollection textDecorationCollection = new TextDecorationCollection();
            if ((bool)value) {
                textDecorationCollection.Add(TextDecorations.Underline);
            }

            return textDecorationCollection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            bool result = false;
            // Only the location is checked, so an underline with any pen or offset converts back
            // to true, while a strikethrough or overline alone gives false.
            foreach (TextDecoration decoration in (TextDecorationCollection)value) {
                if (decoration.Location == TextDecorationLocation.Underline) {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
