/*
 * Maps a connector type to the lowercase names "input" or "output" and back. Both directions use
 * the same two constants, so the mapping round-trips.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(ConnectorViewModel.ConnectorType), typeof(string))]
    class ConnectorTypeToNameConverter : IValueConverter {
        /// <summary>
        /// These constants are the only accepted names, and ConvertBack compares them
        /// case-sensitively.
        /// </summary>
        private const string InputTypeName = "input";
        private const string OutputTypeName = "output";

        static ConnectorTypeToNameConverter() {
            Instance = new ConnectorTypeToNameConverter();
        }

        public static ConnectorTypeToNameConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Any type other than Input or Output, such as Unknown, becomes an empty string.
            string result = string.Empty;
            switch ((ConnectorViewModel.ConnectorType)value) {
                case ConnectorViewModel.ConnectorType.Input:
                    result = InputTypeName;
                    break;
                case ConnectorViewModel.ConnectorType.Output:
                    result = OutputTypeName;
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Unknown is returned for null, for empty, or for any other string, including "Input"
            // with a capital letter.
            ConnectorViewModel.ConnectorType result = ConnectorViewModel.ConnectorType.Unknown;
            if ((string)value == InputTypeName) {
                result = ConnectorViewModel.ConnectorType.Input;
            } else if ((string)value == OutputTypeName) {
                result = ConnectorViewModel.ConnectorType.Output;
            }

            return result;
        }
    }
}
