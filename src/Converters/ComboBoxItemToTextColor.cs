/*
 * Colors a combo box item's text green when the Signal it displays matches the ImportSignal bound
 * to its owning ComboBox, and black otherwise. The field to compare is chosen by the converter
 * parameter; only one-way conversion exists.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Tumbleweed.Dialogs;
using static Tumbleweed.ViewModels.SignalListViewModel;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(ComboBoxItem), typeof(SolidColorBrush))]
    class ComboBoxItemToTextColor : IValueConverter {
        static ComboBoxItemToTextColor() {
            Instance = new ComboBoxItemToTextColor();
        }

        public static ComboBoxItemToTextColor Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var comboBoxItem = value as ComboBoxItem;
            // The bound value must be the item container itself, because the owning ComboBox and
            // its DataContext are reached from it, so the item must already sit inside a ComboBox.
            var comboBoxControl = ItemsControl.ItemsControlFromItemContainer(comboBoxItem) as ComboBox;
            Signal signalElement = comboBoxItem.DataContext as Signal;
            ImportSignal importedSignal = comboBoxControl.DataContext as ImportSignal;
            bool equalResult = true;
            // SignalID parses the imported text as an int before comparing, so "12" matches signal
            // 12; ShortName compares ordinally with Name. Any other parameter leaves equalResult
            // true, and the item turns green.
            switch ((string)parameter) {
                case "SignalID":
                    equalResult = (int.Parse(importedSignal.SignalID) == signalElement.SignalID);
                    break;
                case "ShortName":
                    equalResult = String.Equals(importedSignal.ShortName, signalElement.Name);
                    break;
            }

            if (equalResult) {
                return new SolidColorBrush(Colors.Green);
            } else {
                return new SolidColorBrush(Colors.Black);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
