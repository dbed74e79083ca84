/*
 * Picks a content presenter style for each diagram item by testing the item's view model type in a
 * fixed order, then looking up the matching style by key from resources reachable from the item's
 * ItemsControl. One shared selector is built in the static constructor and exposed through
 * Instance. Any item type not matched by a branch gets a null style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed
{
    /// <summary>
    /// Селектор контентных представлений для графических объектов в редакторе схем.  
    /// Uses the styles of the library dictionary Resources/TumbleweedResources.xaml (application level)
    /// </summary>
    public class DiagramItemsControlItemStyleSelector : StyleSelector
    { 
        static DiagramItemsControlItemStyleSelector()
        {
            Instance = new DiagramItemsControlItemStyleSelector();
        }

        public static DiagramItemsControlItemStyleSelector Instance { get; private set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The container must be an item container generated by an ItemsControl; for any other
            // object the lookup yields null and the method throws below.
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            Style style = null;

            if (itemsControl == null)
                throw new InvalidOperationException("DiagramItemsControlItemStyleSelector: не найден ItemsControl.");

            // Branches are checked top to bottom and the first match wins. For example,
            // DiagramInternalSourceSignalViewModel is tested before DiagramSourceSignalViewModel,
            // so an item matching both gets the internal style. Analog source and sink items share
            // the plain functional element style with DiagramFunctionalElementViewModel.
            // FindResource searches up the element tree and then the application resources, and
            // throws if a key is absent.
            if (item is DiagramAnalogSourceSignalViewModel || item is DiagramAnalogSinkSignalViewModel)
                style = (Style)itemsControl.FindResource("DiagramFunctionalElementContentPresenterStyle");

            else if (item is DiagramInternalSourceSignalViewModel || item is DiagramSubsystemSourceSignalViewModel)
                style = (Style)itemsControl.FindResource("DiagramInternalSourceSignalContentPresenterStyle");

            else if (item is DiagramSourceSignalViewModel)
                style = (Style)itemsControl.FindResource("DiagramSourceSignalContentPresenterStyle");

            else if (item is DiagramInternalSinkSignalViewModel || item is DiagramSubsystemSinkSignalViewModel)
                style = (Style)itemsControl.FindResource("DiagramInternalSinkSignalContentPresenterStyle");

            else if (item is DiagramBinarySinkSignalViewModel)
                style = (Style)itemsControl.FindResource("DiagramBinarySinkSignalContentPresenterStyle");

            else if (item is DiagramMinMaxViewModel || item is DiagramLogicGateViewModel ||
                item is DiagramAdditionViewModel || item is DiagramMultiplicationViewModel)
                style = (Style)itemsControl.FindResource("DiagramFunctionalElementWithControlsContentPresenterStyle");

            else if (item is DiagramFunctionalElementViewModel)
                style = (Style)itemsControl.FindResource("DiagramFunctionalElementContentPresenterStyle");

            else if (item is DiagramRectangleViewModel)
                style = (Style)itemsControl.FindResource("DiagramRectangleContentPresenterStyle");

            else if (item is DiagramTextBoxViewModel)
                style = (Style)itemsControl.FindResource("DiagramTextBoxContentPresenterStyle");

            else if (item is DiagramConnectionViewModel)
                style = (Style)itemsControl.FindResource("DiagramConnectionContentPresenterStyle");

            else if (item is DiagramProbeViewModel)
                style = (Style)itemsControl.FindResource("TumbleweedDiagramProbeContentPresenterStyle");

            // Null is returned for any item type not listed above.
            return style;
        }
    }
}
