/*
 * Translates in both directions between the view model's connector orientation (Left, Top, Right,
 * Bottom) and the control's compass OrientationType (West, North, East, South). Each direction
 * starts from a default and overrides it for three explicit cases, so the two switches mirror each
 * other.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static Tumbleweed.Controls.ConnectorControl;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(ConnectorViewModel.ConnectorOrientation), typeof(OrientationType))]
    class ConnectorOrientationToOrientationTypeConverter : IValueConverter {
        static ConnectorOrientationToOrientationTypeConverter() {
            Instance = new ConnectorOrientationToOrientationTypeConverter();
        }

        public static ConnectorOrientationToOrientationTypeConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // East is the default, so Right and any value without a case map to East.
            OrientationType result = OrientationType.East;
            switch ((ConnectorViewModel.ConnectorOrientation)value) {
                case ConnectorViewModel.ConnectorOrientation.Left:
                    result = OrientationType.West;
                    break;
                case ConnectorViewModel.ConnectorOrientation.Top:
                    result = OrientationType.North;
                    break;
                case ConnectorViewModel.ConnectorOrientation.Bottom:
                    result = OrientationType.South;
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Right is the default, so East and any other unmatched value convert back to Right,
            // which keeps the round trip Right to East to Right intact.
            ConnectorViewModel.ConnectorOrientation result = ConnectorViewModel.ConnectorOrientation.Right;
            switch ((OrientationType)value) {
                case OrientationType.West:
                    result = ConnectorViewModel.ConnectorOrientation.Left;
                    break;
                case OrientationType.North:
                    result = ConnectorViewModel.ConnectorOrientation.Top;
                    break;
                case OrientationType.South:
                    result = ConnectorViewModel.ConnectorOrientation.Bottom;
                    break;
            }

            return result;
        }
    }
}
