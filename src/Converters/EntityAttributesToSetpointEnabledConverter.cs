/*
 * Enables setpoint editing only for entities whose diagram belongs to a device of type Altei01;
 * conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(EntityAttributesViewModel), typeof(bool))]
    class EntityAttributesToSetpointEnabledConverter : IValueConverter {
        static EntityAttributesToSetpointEnabledConverter() {
            Instance = new EntityAttributesToSetpointEnabledConverter();
        }

        public static EntityAttributesToSetpointEnabledConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            bool result = false;
            // Any value that is not an EntityAttributesViewModel, null included, gives false.
            var viewModel = value as EntityAttributesViewModel;
            if (viewModel != null) {
                // The chain DiagramEntity.Diagram.Device is followed without null checks, so each
                // link must be set.
                if (viewModel.DiagramEntity.Diagram.Device.Type == DeviceViewModel.DeviceType.Altei01) {
                    result = true;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
