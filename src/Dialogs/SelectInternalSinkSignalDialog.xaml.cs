/*
 * Lets the user pick one internal sink signal from the device that owns a given source signal's
 * diagram. Assigning SourceSignal builds the list as a filtered, sorted and grouped view bound to
 * the list view. Changes to the filter text refresh that view, and the focus and key handlers
 * expand or collapse groups through the ExpandAll and CollapseAll buttons. SelectedItem follows
 * the selection and is what the caller reads once the dialog closes with a true result, via Select
 * or a double-click.
 */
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
    public partial class SelectInternalSinkSignalDialog : Window
    {
        /// <summary>
        /// Static, so a single instance of each command is shared by every dialog of this type.
        /// </summary>
        public static RoutedCommand SignalsExpandAll = new RoutedCommand();
        public static RoutedCommand SignalsCollapseAll = new RoutedCommand();

        /// <summary>
        /// Holds the list's current selection, or null if nothing is selected; it is meaningful to
        /// the caller after ShowDialog returns true.
        /// </summary>
        public object SelectedItem { get; private set; }

        private InternalSourceSignal sourceSignal;
        internal InternalSourceSignal SourceSignal
        {
            get
            {
                return sourceSignal ;
            }

            set
            {
                // Assigning the same signal again skips the rebuild, so the current view and its
                // filter stay as they are.
                if (sourceSignal != value)
                {
                    sourceSignal = value;

                    // Copies the attributes of each internal sink signal view model of the device
                    // behind this signal's diagram; every Attributes object is cast to
                    // InternalSinkSignal.
                    ObservableCollection<InternalSinkSignal> signals = new ObservableCollection<InternalSinkSignal>();
                    foreach (DiagramInternalSinkSignalViewModel dss in sourceSignal.DiagramEntity.Diagram.Device.InternalSinkSignals)
                    {
                        signals.Add((InternalSinkSignal)dss.Attributes);
                    }

                    ICollectionView view = CollectionViewSource.GetDefaultView(signals);
                    // Case-insensitive substring match on the full or short name, reading the
                    // filter box at each refresh; for example, typing "out" keeps a signal whose
                    // short name contains "OUT", and an empty box keeps every item.
                    view.Filter = item => (item as InternalSinkSignal).FullName.ToLower().Contains(FilterTextBox.Text.ToLower()) ||
                                         (item as InternalSinkSignal).ShortName.ToLower().Contains(FilterTextBox.Text.ToLower());

                    // Sorts by NumberOfInternalOutput and breaks ties by NumberOfDiagram; the
                    // count checks keep descriptions from being added twice to a view that already
                    // has them.
                    if (view.SortDescriptions.Count == 0)
                    {
                        view.SortDescriptions.Add(new SortDescription("NumberOfInternalOutput", ListSortDirection.Ascending));
                        view.SortDescriptions.Add(new SortDescription("NumberOfDiagram", ListSortDirection.Ascending));
                    }

                    // Makes one group for each distinct NumberOfDiagram value.
                    if (view.GroupDescriptions.Count == 0)
                    {
                        view.GroupDescriptions.Add(new PropertyGroupDescription("NumberOfDiagram"));
                    }

                    SignalsListView.ItemsSource = view;
                }
            }
        }

        public SelectInternalSinkSignalDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Walks down from the sender to its first ListView and opens every Expander found beneath
        /// it.
        /// </summary>
        private void ListViewExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var expander in (sender as DependencyObject).GetFirstChild<ListView>().GetChildren<Expander>())
            {
                expander.IsExpanded = true;
            }
        }

        /// <summary>
        /// Enabled as soon as one collapsed expander is found; when every expander is open, or
        /// there are none at all, the command is disabled.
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
        /// Enabled as soon as one open expander is found; disabled when all are collapsed or when
        /// there are none.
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
        /// Marks the wheel event handled and raises a fresh MouseWheel event on the list view
        /// itself, so the event bubbles from the list view up to its ancestors.
        /// </summary>
        private void SignalsListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent
            };
            SignalsListView.RaiseEvent(eventArg);
        }

        private void SignalsListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var lb = sender as ListView;

            // A double-click is accepted only while the list holds mouse capture; otherwise the
            // dialog stays open.
            if (!lb.IsMouseCaptured)
                return;

            SelectedItem = lb.SelectedItem;
            DialogResult = true;
            Close();
        }

        private void SignalsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;

            // Senders that are not a ListView are ignored and leave SelectedItem unchanged.
            if (lv != null)
            {
                SelectedItem = lv.SelectedItem;
            }
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refresh re-runs the filter lambda with the new text; the null check covers a text
            // change that arrives before SourceSignal has set the items source.
            ICollectionView view = SignalsListView.ItemsSource as ICollectionView;

            if (view != null)
            {
                view.Refresh();
            }
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a true result; SelectedItem holds whatever the selection handler last
            // recorded, possibly null.
            DialogResult = true;
            Close();
        }

        private void FilterTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // OnClick is protected on ButtonBase, so it is invoked by reflection to run the
            // ExpandAll button's click handling as if the user had clicked it, opening the groups
            // when the filter box gains focus.
            typeof(ButtonBase)
                .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ExpandAll, new object[] { });
        }

        private void FilterTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Groups collapse on leaving the box only when no filter text remains, so filtered
            // results stay expanded.
            if (FilterTextBox.Text.Length == 0)
            {
                typeof(ButtonBase)
                    .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(CollapseAll, new object[] { });
            }
        }

        private void FilterTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Every key released while text is present expands the groups again, reopening any
            // that were collapsed meanwhile.
            if (FilterTextBox.Text.Length > 0)
            {
                typeof(ButtonBase)
                    .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(ExpandAll, new object[] { });
            }
        }
    }
}
