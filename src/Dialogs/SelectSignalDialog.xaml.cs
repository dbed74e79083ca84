/*
 * Lets the user pick one signal of the same kind as the object passed in, from a grouped list
 * filtered by name. The constructor copies the matching signals into a private collection and
 * builds its default view with a live name filter on tbFilter, a sort and grouping by GroupName.
 * Editing the filter box refreshes the view. Focusing it or typing in it expands every group by
 * invoking ExpandAll's OnClick, and leaving it empty collapses them. SelectedItem follows the list
 * selection and is what the caller reads after a double-click or Select closes the dialog with
 * DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System;
using System.Linq;
using Tumbleweed.ViewModels;
using Tumbleweed.Helpers;
using SignalTuple = System.Tuple<bool, System.Type>;

namespace Tumbleweed.Dialogs
{
    public partial class SelectSignalDialog : Window
    {
        public static RoutedCommand SignalsExpandAll = new RoutedCommand();
        public static RoutedCommand SignalsCollapseAll = new RoutedCommand();

        private readonly ObservableCollection<SignalListViewModel.Signal> signalCollection;
        private readonly ICollectionView view;

        public SelectSignalDialog(object parameter)
        {
            InitializeComponent();
            signalCollection = new ObservableCollection<SignalListViewModel.Signal>();
            
            // The runtime type of parameter selects the candidate list, and a null parameter
            // throws. Signals whose GroupName is absent from GroupNamesCollection are skipped.
            foreach (var signal in SignalListViewModel.GetSignalCollectionByType(parameter.GetType())
                         .Where(signal => SignalListViewModel.GroupNamesCollection.FirstOrDefault(groupName => groupName == signal.GroupName) != null))
                signalCollection.Add(signal);

            view = CollectionViewSource.GetDefaultView(signalCollection);
            // The filter is a case-insensitive substring match on Name, read from tbFilter each
            // time the view refreshes. For example, "TEMP" keeps "Boiler temp", and an empty box
            // keeps every signal.
            view.Filter = item => { return (item as SignalListViewModel.Signal).Name.ToLower().Contains(tbFilter.Text.ToLower()); };
            
            // Items are ordered by ElementIndex and only then by GroupName.
            if (view.SortDescriptions.Count == 0)
            {
                view.SortDescriptions.Add(new SortDescription("ElementIndex", ListSortDirection.Ascending));
                view.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
            }
            if (view.GroupDescriptions.Count == 0)
                view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            lvSignals.ItemsSource = view;
        }

        public SignalListViewModel.Signal SelectedItem { get; private set; }

        private void ListViewExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var list = Utils.GetFirstChild<ListView>(sender as DependencyObject);
            var headers = Utils.GetChildren<Expander>(list);

            foreach (var header in headers)            
                header.IsExpanded = true;            
        }

        /// <summary>
        /// Same rules as the expand and collapse handlers of the import dialog: each command is
        /// enabled while some header is in the opposite state.
        /// </summary>
        private void ListViewExpandAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            var list = Utils.GetFirstChild<ListView>(sender as DependencyObject);
            var headers = Utils.GetChildren<Expander>(list);

            foreach (var header in headers)
            {
                if (!header.IsExpanded)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        private void ListViewCollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var list = Utils.GetFirstChild<ListView>(sender as DependencyObject);
            var headers = Utils.GetChildren<Expander>(list);

            foreach (var header in headers)
                header.IsExpanded = false;
        }

        private void ListViewCollapseAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            var list = Utils.GetFirstChild<ListView>(sender as DependencyObject);
            var headers = Utils.GetChildren<Expander>(list);

            foreach (var header in headers)
            {
                if (header.IsExpanded)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        private void ListViewSignals_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {            
            // Every wheel event is marked handled and re-raised on svSignals, with no per-row
            // exception, so svSignals always does the scrolling.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent
            };
            svSignals.RaiseEvent(eventArg);
        }

        private void ListViewSignals_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {               
            var listView = sender as ListView;
            // A double-click counts only while the ListView holds mouse capture; otherwise nothing
            // is chosen and the dialog stays open.
            if(!listView.IsMouseCaptured) return;
            // With no row selected, this stores null, yet the dialog still closes with true.
            SelectedItem = (SignalListViewModel.Signal)listView.SelectedItem;            
            DialogResult = true;
            Close();
        }
        private void ListViewSignals_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeping SelectedItem in step here is what lets Select_Click close without reading
            // the list itself.
            SelectedItem = (SignalListViewModel.Signal)((ListView)sender).SelectedItem;
        }
        private void TextBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            view.Refresh();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void TextBoxFilter_GotFocus(object sender, RoutedEventArgs e)
        {
            // For a ButtonBase, the non-public OnClick raises Click and runs its Command, so
            // invoking it through reflection expands the groups just as a real press would.
            ExpandAll.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ExpandAll, new object[] { });
        }

        private void TextBoxFilter_LostFocus(object sender, RoutedEventArgs e)
        {
            // Groups collapse only when the box is left empty, so a filtered list stays open after
            // focus moves away.
            if (tbFilter.Text.Length == 0)
                CollapseAll.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(CollapseAll, new object[] { });
        }

        private void TextBoxFilter_KeyUp(object sender, KeyEventArgs e)
        {
            // Expanding after each key with text present opens any groups that the new filter text
            // brings into the list.
            if (tbFilter.Text.Length > 0)
                ExpandAll.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ExpandAll, new object[] { });
        }
    }
}
