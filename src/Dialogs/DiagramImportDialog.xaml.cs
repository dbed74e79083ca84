/*
 * Lists the signals read from imported diagram elements so the user can review the matched signal
 * for each one. The caller passes elements one at a time through Add and then calls PostInit once,
 * which wraps ImportSignals in a view sorted by numeric SignalID and grouped by block type.
 * Expand-all and collapse-all commands act on the Expander controls that Utils.GetChildren finds
 * under the first ListView inside the sender. Wheel and bring-into-view handlers control how the
 * list scrolls, and Import_Click closes the dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Dialogs
{
    public partial class DiagramImportDialog: Window
    {
        /// <summary>
        /// Assigned only in PostInit and null before it runs.
        /// </summary>
        private ListCollectionView _view;
        public ObservableCollection<ImportSignal> ImportSignals { get; } = new ObservableCollection<ImportSignal>();

        public DiagramImportDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects SignalID, ShortName and Id attributes; a missing one throws on .Value.
        /// SignalType is the block's type, named by the element (BinarySourceSignal, AnalogSourceSignal...).
        /// </summary>
        public void Add(XElement xElement)
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and the core library, and it returns null when no such type exists.
            var importSignal = new ImportSignal
            {
                SignalID = xElement.Attribute("SignalID").Value,
                ShortName = xElement.Attribute("ShortName").Value,
                Id = xElement.Attribute("Id").Value,
                SignalType = Type.GetType("Tumbleweed.FunctionalElements." + xElement.Name),
            };
           
            importSignal.UserChoice = SignalListViewModel.GetSignalByTypeAndName(importSignal.ShortName, importSignal.SignalType);
                
            // An element whose lookup returns SignalListViewModel.DefaultSignal is not listed at
            // all, so the dialog shows only elements that received another match.
            if (importSignal.UserChoice != SignalListViewModel.DefaultSignal)
                ImportSignals.Add(importSignal);
        }

        public void PostInit()
        {
            // The default view is shared by every binding to ImportSignals, so the Count check
            // below keeps a second PostInit from adding the same grouping twice.
            _view = CollectionViewSource.GetDefaultView(ImportSignals) as ListCollectionView;
            // CustomSort takes over ordering. ImportSignalSorter parses SignalID and throws if any
            // id is not an integer.
            _view.CustomSort = new ImportSignalSorter();
            if (_view.GroupDescriptions.Count == 0)
                _view.GroupDescriptions.Add(new PropertyGroupDescription("SignalType"));
            lvSignals.ItemsSource = _view;
        }

        private void ListViewExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var list = Utils.GetFirstChild<ListView>(sender as DependencyObject);
            var headers = Utils.GetChildren<Expander>(list);

            foreach (var header in headers)
            {
                header.IsExpanded = true;
            }
        }

        /// <summary>
        /// Expand is offered while at least one header is still collapsed. With no headers found,
        /// the command is disabled.
        /// </summary>
        private void ListViewExpandAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            var list = Utils.GetFirstChild<ListView>(sender as DependencyObject);
            var headers = Utils.GetChildren<Expander>(list);

            foreach (var header in headers)
            {
                if(!header.IsExpanded)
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

        /// <summary>
        /// Collapse is the mirror case: it is enabled while at least one header is open.
        /// </summary>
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

        private void lvSignals_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel events over a BinarySignal row are left for that row to handle. All other
            // wheel events are marked handled and re-raised as MouseWheelEvent on svSignals, so
            // svSignals scrolls instead of the ListView.
            if (e.OriginalSource is FrameworkElement frameworkElement && frameworkElement.DataContext is SignalListViewModel.BinarySignal)
                return;
            
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent
            };
            svSignals.RaiseEvent(eventArg);
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        public static RoutedCommand SignalsExpandAll = new RoutedCommand();
        public static RoutedCommand SignalsCollapseAll = new RoutedCommand();

        private void lvSignals_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Automatic scrolling to a focused item is suppressed unless Up or Down is held, so
            // arrow-key navigation still brings the new row into view.
            if (Keyboard.IsKeyDown(Key.Down) || Keyboard.IsKeyDown(Key.Up))
                return;
            e.Handled = true;
        }
    }

    /// <summary>
    /// One imported element with the ids and short name from its attributes, its block type, and
    /// the signal chosen for it. Signals is fetched anew for SignalType on every read.
    /// </summary>
    public class ImportSignal
    {
        public string SignalID { get; set; }
        public string ShortName { get; set; }
        public Type SignalType { get; set; }
        public string Id { get; set; }
        public SignalListViewModel.Signal UserChoice { get; set; }
        public ObservableCollection<SignalListViewModel.Signal> Signals => SignalListViewModel.GetSignalCollectionByType(SignalType);
    }

    public class ImportSignalSorter : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            int xID = int.Parse(((ImportSignal)x).SignalID);
            int yID = int.Parse(((ImportSignal)y).SignalID);

            // The difference gives ascending numeric order. For example, ids "12" and "7" give 5,
            // so 7 sorts first, which a string comparison would not do.
            return (xID - yID);
        }
    }
}
