/*
 * Looks up a display name for a bound index. The converter parameter chooses between a signal's
 * short name, its group-qualified name, or a setpoint's short name. Each branch asks a static
 * lookup on the view models, and missing entries or other parameters yield an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tumbleweed.FunctionalElements;
using Tumbleweed.ViewModels;
using static Tumbleweed.ViewModels.SignalListViewModel;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(int), typeof(string))]
    class ElementIndexToName : IValueConverter {
        public static ElementIndexToName Instance { get; private set; }

        static ElementIndexToName() {
            Instance = new ElementIndexToName();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string name = string.Empty;
            if ((string)parameter == "SignalName") {
                SignalListViewModel.Signal correspondingElement = SignalListViewModel.GetSignalByElementIndex((int)value);
                if (correspondingElement != null) {
                    // A null Name becomes an empty string.
                    name = correspondingElement.Name ?? "";
                }
            } else if ((string)parameter == "FullSignalName") {
                SignalListViewModel.Signal correspondingElement = SignalListViewModel.GetSignalByElementIndex((int)value);
                if (correspondingElement != null) {
                    // Builds "Group.Name"; a null part leaves that side empty, so a null group
                    // gives ".Name".
                    name = correspondingElement.GroupName + "." + correspondingElement.Name;
                }
            } else if ((string)parameter == "Setpoint") {
                // This branch unboxes the value as uint, so the bound value must be a boxed uint
                // rather than an int.
                SetpointViewModel correspondingElement = SetpointCollectionViewModel.GetSetpointViewModelByID((uint)value);
                if (correspondingElement != null) {
                    name = correspondingElement.ShortName;
                }
            }

            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
