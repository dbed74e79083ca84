/*
 * Lets the user pick one variable whose kind matches the given functional element: boolean,
 * integer or real. The constructor copies the matching variables from the element's diagram device
 * into a view that is filtered and sorted by name, keeps it in a field and binds it to the list
 * view. Changes to the filter text refresh that view, and the focus and key handlers drive expand
 * and collapse through the ExpandAll and CollapseAll buttons. SelectedItem tracks the selection
 * for the caller to read after a true dialog result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;


namespace Tumbleweed.Dialogs
{
    public partial class SelectVariableDialog : Window
    {
        public static RoutedCommand VariablesExpandAll = new RoutedCommand();
        public static RoutedCommand VariablesCollapseAll = new RoutedCommand();

        /// <summary>
        /// Kept so the filter box can refresh it directly without going back through the list's
        /// ItemsSource.
        /// </summary>
        private readonly ICollectionView view;


        /// <summary>
        /// Set on selection change or double-click; null when no row is selected.
        /// </summary>
        internal Variable SelectedItem { get; private set; }


        internal SelectVariableDialog(FunctionalElements.FunctionalElement fe)
        {
            InitializeComponent();

            ObservableCollection<Variable> variables = new ObservableCollection<Variable>();
            IEnumerable<DiagramVariableViewModel> dvvmc = null;

            // The element's concrete type chooses which of the device's variable collections is
            // offered; for example, an IntegerVariableValue lists only the integer variables.
            if (fe is BooleanVariableValue)
                dvvmc = fe.DiagramEntity.Diagram.Device.BooleanVariables;
            else if (fe is IntegerVariableValue)
                dvvmc = fe.DiagramEntity.Diagram.Device.IntegerVariables;
            else if (fe is RealVariableValue)
                dvvmc = fe.DiagramEntity.Diagram.Device.RealVariables;
            
            // The Attributes of each view model is cast to Variable.
            foreach(DiagramVariableViewModel dvvm in dvvmc)
            {
                variables.Add((Variable)dvvm.Attributes);
            }

            view = CollectionViewSource.GetDefaultView(variables);
            // Case-insensitive substring test on Name using the filter box text at each refresh;
            // an empty box keeps every variable.
            view.Filter = item => (item as Variable).Name.ToLower().Contains(FilterTextBox.Text.ToLower());

            // The guard keeps Name from being added twice if the default view already carries a
            // sort.
            if (view.SortDescriptions.Count == 0)
            {
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }

            VariablesListView.ItemsSource = view;
        }

        /// <summary>
        /// Opens every Expander under the first ListView found below the sender.
        /// </summary>
        private void ListViewExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var expander in (sender as DependencyObject).GetFirstChild<ListView>().GetChildren<Expander>())
            {
                expander.IsExpanded = true;
            }
        }

        /// <summary>
        /// Enabled once a collapsed expander is found; disabled when all are open or there are
        /// none.
        /// </summary>
        private void ListViewExpandAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            foreach (var expander in (sender as DependencyObject).GetFirstChild<ListView>().GetChildren<Expander>())
            {
                if (expander.IsExpanded == false)
                {
                    e.CanExecute = true;

                    return;
                }
            }

            e.CanExecute = false;
        }

        private void ListViewCollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var expander in (sender as DependencyObject).GetFirstChild<ListView>().GetChildren<Expander>())
            {
                expander.IsExpanded = false;
            }
        }

        /// <summary>
        /// Enabled once an open expander is found; disabled when all are collapsed or there are
        /// none.
        /// </summary>
        private void ListViewCollapseAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            foreach (var expander in (sender as DependencyObject).GetFirstChild<ListView>().GetChildren<Expander>())
            {
                if (expander.IsExpanded == true)
                {
                    e.CanExecute = true;

                    return;
                }
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Handles the preview and raises a new MouseWheel event on the list view, so it bubbles up
        /// from there to the list's ancestors.
        /// </summary>
        private void VariablesListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent
            };
            VariablesListView.RaiseEvent(eventArg);
        }

        private void VariablesListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListView;

            // A double-click only makes a selection while the list holds mouse capture.
            if (!lb.IsMouseCaptured)
                return;

            SelectedItem = (Variable)lb.SelectedItem;
            DialogResult = true;
            Close();
        }

        private void VariablesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast yields null when nothing is selected.
            SelectedItem = (Variable)(sender as ListView).SelectedItem;
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-runs the name filter with the current text.
            view.Refresh();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // Confirms with whatever SelectedItem holds, possibly null.
            DialogResult = true;
            Close();
        }

        private void FilterTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Invokes ButtonBase's protected OnClick by reflection, so the ExpandAll button acts
            // as if clicked when the filter box gains focus.
            typeof(ButtonBase)
                .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ExpandAll, new object[] { });
        }

        private void FilterTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Groups collapse on leaving the box only when the filter is empty.
            if (FilterTextBox.Text.Length == 0)
            {
                typeof(ButtonBase)
                    .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(CollapseAll, new object[] { });
            }
        }

        private void FilterTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Groups expand again after each key while filter text is present.
            if (FilterTextBox.Text.Length > 0)
            {
                typeof(ButtonBase)
                    .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(ExpandAll, new object[] { });
            }
        }
    }
}
