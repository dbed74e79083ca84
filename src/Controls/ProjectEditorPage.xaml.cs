/*
 * Code-behind for a WPF page that edits a device's diagrams. Each tab of DeviceEditor holds one
 * DiagramViewModel, and the page also hosts a toolbox library and a property editor. Routed
 * command handlers save, run and stop through callbacks on Editor, import and export XML or XPS,
 * print, simulate, and check diagrams on a worker thread whose results come back through the
 * Dispatcher. Export and print move through the tabs by changing SelectedIndex so that
 * CurrentEditor resolves each diagram's canvas, then restore the selection. New_Executed and
 * DeviceEditor_SelectionChanged share the _isNewDiagramAdded flag, which controls whether a newly
 * added tab may stay selected.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Media;
using System.Xml.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using Tumbleweed.Models;
using Tumbleweed.ViewModels;
using Tumbleweed.Helpers;
using Tumbleweed.Dialogs;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Collections;


namespace Tumbleweed.Controls
{
    /// <summary>
    /// Логика взаимодействия для ProjectEditorPage.xaml
    /// </summary>
    public partial class ProjectEditorPage : Page
    {
        /// <summary>
        /// Версия TumbleweedLib
        /// </summary>
        public static readonly string Version = Assembly.GetExecutingAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

        /// <summary>
        /// These routed commands are static, so every instance of the page shares them. The
        /// _Executed and _Enabled handlers below respond to them.
        /// </summary>
        public static RoutedCommand UpdateItemAttributeEditor = new RoutedCommand();
        public static RoutedCommand ShowAboutDialog = new RoutedCommand();
        public static RoutedCommand LibraryExpandAll = new RoutedCommand();
        public static RoutedCommand LibraryCollapseAll = new RoutedCommand();
        public static RoutedCommand AnewCheckAllSignals = new RoutedCommand();
        public static RoutedCommand CheckIfButtonSignalUsed = new RoutedCommand();
        public static RoutedCommand DiagramImport = new RoutedCommand();
        public static RoutedCommand DiagramExport = new RoutedCommand();
        public static RoutedCommand ShowMessageWindow = new RoutedCommand();
        public static RoutedCommand Run = new RoutedCommand();
        public static RoutedCommand Stop = new RoutedCommand();
        /// <summary>
        /// Built in the constructor from the page and its view model. The handlers reach the host
        /// through its callbacks and flags, such as SaveProject, SaveProjectAsync, ExecuteCommand
        /// and HasUnsavedChanges.
        /// </summary>
        public readonly AlgorithmEditor Editor;
        /// <summary>
        /// Set by New_Executed when the selected tab is not the last one.
        /// DeviceEditor_SelectionChanged uses it once, on the next selection change, to move the
        /// selection back to the tab that was left.
        /// </summary>
        bool _isNewDiagramAdded;


        /// <summary>
        /// The order matters. Resources are merged before InitializeComponent, and DataContext must
        /// be set before DeviceEditor is touched or AlgorithmEditor is built, because ProjectVM is
        /// only a cast of DataContext.
        /// </summary>
        public ProjectEditorPage()
        {
            // ApplicationCommands are static for the whole process, so these display texts apply
            // to every control that shows these commands, not just this page.
            ApplicationCommands.Paste.Text = "Вставить";
            ApplicationCommands.Copy.Text = "Скопировать";
            ApplicationCommands.Cut.Text = "Вырезать";
            ApplicationCommands.Delete.Text = "Удалить";
            ApplicationCommands.SelectAll.Text = "Выделить всё";
            ApplicationCommands.Redo.Text = "Повторить";
            ApplicationCommands.Undo.Text = "Отменить";
            ApplicationCommands.Open.Text = "Открыть проект";
            ApplicationCommands.Save.Text = "Сохранить проект";
            ApplicationCommands.Print.Text = "Напечатать схему";

            // The library's resource dictionary is merged into the application once, before the
            // page's markup that uses its keys.
            var resources = new Uri("pack://application:,,,/TumbleweedLib;component/Resources/TumbleweedResources.xaml");
            // The Source check keeps the dictionary from being added again each time a page is
            // constructed.
            if (!Application.Current.Resources.MergedDictionaries.Any(dictionary => dictionary.Source == resources))
            {
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = resources });
            }

            InitializeComponent();

            // AnewCheckAllSignals is executed with Application.Current.MainWindow as its target, so
            // the page's binding for it is added to that window too.
            Loaded += (sender, e) =>
            {
                // Loaded can be raised more than once, for example when the page is shown again,
                // so the Contains check prevents duplicate bindings on the main window.
                foreach (CommandBinding binding in CommandBindings)
                {
                    if (binding.Command == AnewCheckAllSignals && !Application.Current.MainWindow.CommandBindings.Contains(binding))
                    {
                        Application.Current.MainWindow.CommandBindings.Add(binding);
                    }
                }
            };

            Log.Logger.Info("TumbleweedLib version=" + Version);

            // ProjectVM returns null until this assignment, so the lines below must come after it.
            this.DataContext = new ProjectViewModel();


            // Starts with the first diagram tab selected.
            DeviceEditor.SelectedIndex = 0;

            Editor = new AlgorithmEditor(this, ProjectVM);
            // Requires the view model to supply at least one toolbox group. The first group starts
            // expanded.
            ProjectVM.ToolBoxViewModels[0].IsExpanded = true;
        }


        /// <summary>
        /// Resolves the editor control for the selected tab. It looks inside the TabControl's
        /// single content host, PART_SelectedContentHost, for the element named "Editor". It
        /// returns null if nothing is selected, the host part is missing, or the named element is
        /// not a DiagramEditorControl.
        /// </summary>
        internal DiagramEditorControl CurrentEditor
        {
            get
            {
                DiagramEditorControl current = null;

                if (DeviceEditor.SelectedContent != null)
                {
                    if (DeviceEditor.Template.FindName("PART_SelectedContentHost", DeviceEditor) is ContentPresenter selectedContent)
                    {
                        // ApplyTemplate builds the content template right away, so FindName works
                        // just after SelectedIndex changes, as export, print and BringIntoView
                        // rely on.
                        selectedContent.ApplyTemplate();
                        current = DeviceEditor.ContentTemplate.FindName("Editor", selectedContent) as DiagramEditorControl;
                    }
                }
                
                return current;
            }
        }

        /// <summary>
        /// Null when DataContext holds anything other than a ProjectViewModel.
        /// </summary>
        internal ProjectViewModel ProjectVM => DataContext as ProjectViewModel;

        /// <summary>
        /// The command parameter is the item whose attributes are to be edited. A null parameter,
        /// or one that is not a DiagramEntityViewModel, empties the editor.
        /// </summary>
        private void UpdateItemAttributeEditor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramEntityViewModel vm = e.Parameter as DiagramEntityViewModel;
            if (vm != null)
            {
                PropertyEditor.DataContext = vm;
                // Bound, so that Undo and Redo, which replace the item's Attributes, show in the editor.
                PropertyEditorContent.SetBinding(ContentControl.ContentProperty, nameof(vm.Attributes));

                // If keyboard focus was inside the editor when its content was swapped, focus is
                // moved one step to the right from the element that holds it.
                if (PropertyEditorContent.IsKeyboardFocusWithin)
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Right);
                    if (Keyboard.FocusedElement is UIElement keyboardFocus)
                    {
                        keyboardFocus.MoveFocus(tRequest);
                    }
                }
            }
            else
            {
                // Assigning a local value replaces the binding set in the other branch, so the
                // editor stays empty until another item is selected.
                PropertyEditorContent.Content = null;
            }
            // Marking the event handled stops it from routing any further.
            e.Handled = true;
        }

        /// <summary>
        /// Does nothing when there is no project view model or no device.
        /// </summary>
        private void AnewCheckAllSignals_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectVM != null && ProjectVM.Device != null)
            {
                ProjectVM.Device.CheckAllSignals();
            }
        }

        /// <summary>
        /// The project is compiled first. On a compile error the message is shown and nothing is
        /// saved. The async host callback is preferred; otherwise only a synchronous callback that
        /// returns true counts as a save.
        /// </summary>
        private async void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Project project;
            try
            {
                project = Editor.PrepareProjectForSaving();
            }
            catch (AlgorithmEditor.CompilerError ex)
            {
                MessageBox.Show(ex.Message, "Ошибка компиляции", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A project the host did not save keeps its unsaved changes.
            bool saved = Editor.SaveProjectAsync != null ?
                await Editor.SaveProjectAsync(project, CancellationToken.None) : Editor.SaveProject?.Invoke(project) == true;
            // If neither callback is set, or a callback returns false, saved is false and the
            // project is marked as having unsaved changes again.
            if (!saved)
            {
                Editor.HasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// Run and Stop differ only in the command value they pass to ExecuteCommand.
        /// </summary>
        private async void Run_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await ExecuteCommand(AlgorithmEditor.Command.Run);
        }

        private async void Stop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await ExecuteCommand(AlgorithmEditor.Command.Stop);
        }

        /// <summary>
        /// Hands the command to the host: to the async callback when the host gave one.
        /// </summary>
        private async Task ExecuteCommand(AlgorithmEditor.Command command)
        {
            // When the host has set neither callback, nothing happens. The async callback gets
            // CancellationToken.None, so it cannot be cancelled from this page.
            if (Editor.ExecuteCommandAsync != null)
            {
                await Editor.ExecuteCommandAsync(command, CancellationToken.None);
            }
            else
            {
                Editor.ExecuteCommand?.Invoke(command);
            }
        }

        /// <summary>
        /// Any failure while loading the XML or during Device.Import is shown with its message and
        /// stack trace. Cancelling the dialog does nothing.
        /// </summary>
        private void DiagramImport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog import = new OpenFileDialog();
            import.Filter = "Designer Files (*.xml)|*.xml|All Files (*.*)|*.*";
            import.Title = "Импортировать из ...";
            if (import.ShowDialog() == true)
            {
                try
                {
                    ProjectVM.Device.Import(XElement.Load(import.FileName));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Дополнительная информация: \n\n" + ex.Message + "\n\n" + ex.StackTrace, "Неверный формат файла", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The XML choice writes the whole device through ToXElement. The XPS choice writes one
        /// page per diagram that contains items.
        /// </summary>
        private void DiagramExport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog export = new SaveFileDialog();
            export.Filter = "Files (*.xml)|*.xml|XPS files (*.xps)|*.xps";
            export.Title = "Экспортировать в ...";
            if (export.ShowDialog() == true)
            {
                // A file that can't be written, such as one open in another program, is reported
                // and the page goes on.
                try
                {
                    // FilterIndex is 1-based and follows the order of the entries in Filter, so 1
                    // is XML and 2 is XPS.
                    if (export.FilterIndex == 1)  // Export to XML
                    {
                        ProjectVM.Device.ToXElement().Save(export.FileName);
                    }
                    else if (export.FilterIndex == 2) // Export to XPS
                    {
                        // FileMode.Create overwrites an existing file with the same name.
                        using (Package package = Package.Open(export.FileName, FileMode.Create))
                        {
                            XpsDocument doc = new XpsDocument(package);
                            // The visuals collator batches several visuals into a single document
                            // until EndBatchWrite is called.
                            VisualsToXpsDocument xpsColl = (VisualsToXpsDocument)XpsDocument.CreateXpsDocumentWriter(doc).CreateVisualsCollator();

                            // The current tab is remembered so it can be restored after the loop
                            // changes the selection.
                            int selectedIndex = DeviceEditor.SelectedIndex;
                            for (int i = 0; i < DeviceEditor.Items.Count; i++)
                            {
                                // Diagrams without items are skipped, so they get no page.
                                if ((DeviceEditor.Items[i] as DiagramViewModel).Items.Count > 0)
                                {
                                    // The tab control has one content host, so selecting tab i
                                    // makes CurrentEditor show diagram i.
                                    DeviceEditor.SelectedIndex = i;
                                    // Вызов UpdateLayout() и Invalidate() обусловлен необходимостью отрисовки нового контента DiagramEditor, иначе земля и рамка найдены
                                    // не будут. Хотя без них работало without problems. Так что это подстраховка.
                                    DeviceEditor.UpdateLayout();
                                    DeviceEditor.InvalidateVisual();
                                    Thread.Sleep(1);    // Чтобы дать выполнится Invalidate(). Иначе земля и рамка найдены не будут. Хотя без них работало without problems.

                                    // The current diagram's editor canvas is written as the next
                                    // page.
                                    xpsColl.Write(CurrentEditor.DiagramEditorZoomBox.EditorCanvas);
                                }
                            }

                            // The user's tab is selected again before the batch is closed.
                            DeviceEditor.SelectedIndex = selectedIndex;

                            xpsColl.EndBatchWrite();

                            // The document is closed before the using block disposes the package.
                            doc.Close();
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Only I/O and access errors are caught here. Any other exception leaves this
                    // handler.
                    MessageBox.Show(ex.Message, "Ошибка экспорта", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// A null or empty parameter hides the popup. Any other text is shown in it. CheckDiagram
        /// uses this command to show and clear its progress note.
        /// </summary>
        private void ShowMessageWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty((string)e.Parameter))
            {
                PopupMessageText.Text = string.Empty;
                PopupMessage.IsOpen = false;
            }
            else
            {
                PopupMessageText.Text = (string)e.Parameter;
                PopupMessage.IsOpen = true;
            }

            e.Handled = true;
        }

        private void LibraryExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each item is expected to be a ToolBoxViewModel. Setting IsExpanded on each one
            // expands every group.
            foreach (var item in LibraryItems.Items)
            {
                ((ToolBoxViewModel)item).IsExpanded = true;
            }
        }

        /// <summary>
        /// Enabled while at least one group is collapsed. For example, if all three of three groups
        /// are expanded, CanExecute is false. While LibraryItems is not yet created, the command
        /// counts as enabled.
        /// </summary>
        private void LibraryExpandAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            if (LibraryItems == null)
            {
                e.CanExecute = true;
                return;
            }
            foreach (var item in LibraryItems.Items)
            {
                if (((ToolBoxViewModel)item).IsExpanded == false)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Mirrors LibraryExpandAll_Executed, setting IsExpanded to false on every group.
        /// </summary>
        private void LibraryCollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var item in LibraryItems.Items)
            {
                ((ToolBoxViewModel)item).IsExpanded = false;
            }
        }

        /// <summary>
        /// Enabled while at least one group is expanded. It is also enabled before LibraryItems
        /// exists.
        /// </summary>
        private void LibraryCollapseAll_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            if (LibraryItems == null)
            {
                e.CanExecute = true;
                return;
            }

            foreach (var item in LibraryItems.Items)
            {
                if (((ToolBoxViewModel)item).IsExpanded == true)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// OriginalSource is the tab header element. An empty name is first replaced with
        /// DefaultName, so the text box starts with text. The header then swaps its TextBlock for
        /// the TextBox with all text selected. DiagramNameTextBox_LostFocus swaps them back.
        /// </summary>
        private void RenameDiagram_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var currentDiagramVM = ((FrameworkElement)e.OriginalSource).DataContext as DiagramViewModel;
            if (string.IsNullOrEmpty(currentDiagramVM.Name))
            {
                currentDiagramVM.Name = currentDiagramVM.DefaultName;
            }

            if (((FrameworkElement)e.OriginalSource).FindName("DiagramNameTextBlock") is TextBlock textBlock)
            {
                textBlock.Visibility = Visibility.Hidden;
            }
            if (((FrameworkElement)e.OriginalSource).FindName("DiagramNameTextBox") is TextBox textBox)
            {
                textBox.Visibility = Visibility.Visible;
                textBox.Focus();
                textBox.SelectAll();
            }
            e.Handled = true;
        }

        private void RemoveDiagram_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // At least one diagram must always remain. For example, with two diagrams one can be
            // removed, but the last one cannot.
            if (ProjectVM.Device.DiagramCollection.Count > 1)
            {
                var currentDiagramVM = ((FrameworkElement)e.OriginalSource).DataContext as DiagramViewModel;
                // The prompt shows the diagram's Number. Removal happens only after the user
                // answers Yes.
                if (MessageBox.Show(string.Format("Cхема №{0} будет удалена\nбез возможности восстановления.\nДействительно удалить эту схему?", currentDiagramVM.Number),
                    "Предупреждение", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    ProjectVM.Device.RemoveDiagram(currentDiagramVM);
                    // Removing a tab left of the selected one shifts the index without SelectionChanged.
                    Editor?.NotifyPropertyChanged(nameof(AlgorithmEditor.SelectedDiagramIndex));
                }
            }
            else
            {
                MessageBox.Show("Нельзя удалять единственную схему", "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Adds a new empty diagram to the device. The flag below decides whether a selection
        /// change caused by the add is reverted.
        /// </summary>
        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectVM.Device != null)
            {
                // For example, with 3 tabs and index 0 selected, 0 + 1 != 3, so the flag is set.
                // With index 2 selected, 3 == 3, so the flag stays off and the new tab may become
                // selected.
                if (DeviceEditor.SelectedIndex + 1 != DeviceEditor.Items.Count)
                {
                    _isNewDiagramAdded = true;   // Нужно для запрета выбора последней вкладки (адреса занятости считаются в обработчике SelectionChanged)
                }
                ProjectVM.Device.AddDiagram(new DiagramViewModel(ProjectVM.Device));
                // If adding did not change the tab selection, the flag must not undo the user's next selection.
                _isNewDiagramAdded = false;
            }
        }

        /// <summary>
        /// Enabled only with a device and fewer than MaxNumberOfDiagrams diagrams. For example,
        /// with a maximum of 8 and 8 diagrams, CanExecute is false.
        /// </summary>
        private void New_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ProjectVM.Device != null && ProjectVM.Device.DiagramCollection.Count < ProjectVM.Device.MaxNumberOfDiagrams;
        }

        /// <summary>
        /// Enables a command only when an editor control can be resolved for the selected tab.
        /// </summary>
        private void CheckEditor(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CurrentEditor == null)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Each diagram that has items is captured at scale 1 as an image, and its zoom is then
        /// restored. For example, a scale of 0.5 is set to 1, captured, then set back to 0.5. The
        /// images are shown in a modal preview dialog owned by the main window.
        /// </summary>
        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int selectedIndex = DeviceEditor.SelectedIndex;
            IList<ImageSource> previewPages = new List<ImageSource>();
            for (int i = 0; i < DeviceEditor.Items.Count; i++)
            {
                if ((DeviceEditor.Items[i] as DiagramViewModel).Items.Count > 0)
                {
                    DeviceEditor.SelectedIndex = i;
                    double scale = CurrentEditor.DiagramEditorZoomBox.Scale;
                    CurrentEditor.DiagramEditorZoomBox.Scale = 1;
                    // Вызов UpdateLayout() и Invalidate() обусловлен необходимостью отрисовки нового контента DiagramEditor, иначе земля и рамка найдены
                    // не будут. Хотя без них работало without problems. Так что это подстраховка.
                    DeviceEditor.UpdateLayout();
                    DeviceEditor.InvalidateVisual();
                    Thread.Sleep(1); // Чтобы дать выполнится Invalidate(). Иначе земля и рамка найдены не будут. Хотя без них работало without problems.
                    // Captures the editor canvas at the current scale of 1 as one preview page.
                    previewPages.Add(CurrentEditor.DiagramEditorZoomBox.EditorCanvas.GetImageSource());
                    CurrentEditor.DiagramEditorZoomBox.Scale = scale;
                }
            }

            // The user's tab is selected again after every diagram has been captured.
            DeviceEditor.SelectedIndex = selectedIndex;

            PrintPreviewDialog previewDialog = new PrintPreviewDialog();
            previewDialog.DataContext = new PrintPreviewDialogViewModel(previewPages);
            previewDialog.Owner = Application.Current.MainWindow;
            previewDialog.ShowDialog();
        }

        /// <summary>
        /// The dialog edits Device.Simulator. Bytecode runs only when the dialog returns true, and
        /// a compile error is shown in a message box.
        /// </summary>
        private void Simulate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SimulationDialog simulationDialog = new SimulationDialog();
            simulationDialog.DataContext = ProjectVM.Device.Simulator;
            if (simulationDialog.ShowDialog() == true)
            {
                try
                {
                    ProjectVM.ExecuteBytecode();
                }
                catch (AlgorithmEditor.CompilerError ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка компиляции", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Disables the programming buttons, the tab control and the property editor while the
        /// check runs. If signals are invalid, the controls are enabled again and no check starts.
        /// Otherwise the worker thread enables them again when it finishes.
        /// </summary>
        private void CheckDiagram_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ProgressText.Text = "Проверка схемы...";
            ProgressText.Visibility = Visibility.Visible;

            applicationToolbar.ProgrammingButtons.IsEnabled = false;
            DeviceEditor.IsEnabled = false;
            PropertyEditor.IsEnabled = false;


            // When signals are invalid the controls are re-enabled here and no check runs.
            if (ProjectVM.Device.HasInvalidSignals == true)
            {
                ProgressText.Visibility = Visibility.Hidden;
                applicationToolbar.ProgrammingButtons.IsEnabled = true;
                DeviceEditor.IsEnabled = true;
                PropertyEditor.IsEnabled = true;
                return;
            };

            // Shows the progress text in the popup, with this page as the command target.
            ShowMessageWindow.Execute("Схема проверяется.", this);

            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // the check finishes. The device is passed as the start argument.
            Thread compilerThread = new Thread(CheckDiagramThread);
            compilerThread.Start(ProjectVM.Device);
        }

        /// <summary>
        /// Orders errors by the Number of the diagram that owns each error's first item, and
        /// returns 0 when the numbers are equal. For example, numbers 3 and 1 give 1. Each error
        /// needs at least one DiagramItem. List.Sort is not stable, so errors from the same diagram
        /// may change order.
        /// </summary>
        int CompareErrorsByDiagramNumber(DiagramViewModel.Exception error1, DiagramViewModel.Exception error2)
        {
            int retval = 0;

            if (error1.DiagramItems[0].Diagram.Number > error2.DiagramItems[0].Diagram.Number)
            {
                retval = 1;
            }
            else if (error1.DiagramItems[0].Diagram.Number < error2.DiagramItems[0].Diagram.Number)
            {
                retval = -1;
            }

            return retval;
        }

        /// <summary>
        /// Runs on the worker thread. Compile fills errorList, and every UI change is posted
        /// through Dispatcher.BeginInvoke. After Compile or any of the five caught exceptions, the
        /// final post enables the controls again and clears the popup.
        /// </summary>
        private void CheckDiagramThread(object arg)
        {
            List<DiagramViewModel.Exception> errorList = new List<DiagramViewModel.Exception>();
            var compiler = new DiagramCompiler((DeviceViewModel)arg);
            try
            {
                compiler.Compile(errorList);

                // Clears the progress popup.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                    ShowMessageWindow.Execute(string.Empty, this);
                }));

                // With no errors, the error list is emptied and hidden, and a success message is
                // shown.
                if (errorList.Count == 0)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => 
                        {
                            applicationToolbar.CompilerErrorsComboBox.ItemsSource = null;
                            applicationToolbar.CompilerErrorsComboBox.Visibility = Visibility.Hidden;
                            MessageBox.Show("Компиляция схемы прошла успешно.", "Компиляция", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    ));
                }
                else
                {
                    // The list is sorted on the worker before it is handed to the UI. The worker
                    // does not touch it afterwards.
                    errorList.Sort(new Comparison<DiagramViewModel.Exception>(CompareErrorsByDiagramNumber));

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // The sorted errors fill the toolbar combo box, and the first error is
                        // selected.
                        applicationToolbar.CompilerErrorsComboBox.ItemsSource = errorList;
                        applicationToolbar.CompilerErrorsComboBox.Visibility = Visibility.Visible;
                        applicationToolbar.CompilerErrorsComboBox.SelectedIndex = 0;
                        MessageBox.Show("В схеме есть ошибки.", "Компиляция", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    ));
                }

            }
            catch (DiagramViewModel.ElementsWithUnconnectedInputs) { MessageBox.Show("В схеме не должно быть неподключенных элементов", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (DiagramViewModel.ElementsWithUnconnectedOutputs) { MessageBox.Show("В схеме не должно быть неподключенных элементов", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (DiagramViewModel.LoopFound) { MessageBox.Show("В схеме не должно быть элементов, не имеющих связи со входом, или с обратной связью", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (DiagramViewModel.DisassociatedInternalInputs) { MessageBox.Show("В схеме не должно быть неприсоединённых внутренних входов", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (DiagramViewModel.DisassociatedInternalOutputs) { MessageBox.Show("В схеме не должно быть неприсоединённых внутренних выходов", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error); }

            // The Dispatcher runs operations of the same priority in the order they were posted,
            // so this one runs after the result callbacks above.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    ProgressText.Visibility = Visibility.Hidden;

                    applicationToolbar.ProgrammingButtons.IsEnabled = true;
                    DeviceEditor.IsEnabled = true;
                    PropertyEditor.IsEnabled = true;

                    ShowMessageWindow.Execute(string.Empty, this);
                }
            ));
        }

        /// <summary>
        /// Hides the name editor and shows the TextBlock again, reversing RenameDiagram_Executed.
        /// The TextBlock is looked up by name from the element that raised the event.
        /// </summary>
        private void DiagramNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.Visibility = Visibility.Hidden;
            }
            var textBlock = (TextBlock)((FrameworkElement)e.OriginalSource).FindName("DiagramNameTextBlock");
            if (textBlock != null)
            {
                textBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reacts only when an item was added to the selection.
        /// </summary>
        private void DeviceEditor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (_isNewDiagramAdded)    // Последняя вкладка адреса занятости не будет считать
                {
                    _isNewDiagramAdded = false;
                    // Selects the previous tab again. This assignment raises SelectionChanged once
                    // more, and with the flag now cleared that call takes the normal branch.
                    DeviceEditor.SelectedItem = e.RemovedItems[0];
                }
                else if(e.AddedItems[0] is DiagramViewModel diagram)
                {
                    // Makes the selected tab the device's selected diagram, refreshes that
                    // diagram's usage statistics, and tells bindings that the selected index
                    // changed.
                    ProjectVM.Device.SelectedDiagram = diagram;
                    diagram.UpdateUsageStatistics();
                    Editor?.NotifyPropertyChanged(nameof(AlgorithmEditor.SelectedDiagramIndex));
                }
            }
        }

        /// <summary>
        /// The parameter is expected to be the list of check errors. Only the first item of the
        /// first error is used.
        /// </summary>
        private void BringIntoViewFaultyDiagramItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is IList errorList && errorList.Count > 0)
            {
                if (errorList[0] is DiagramViewModel.Exception exception)
                {
                    if (exception.DiagramItems != null)
                    {
                        if (exception.DiagramItems.Count > 0)
                        {
                            DiagramItemViewModelBase faultDiagramItem = exception.DiagramItems[0];
                            // Diagram numbers are 1-based and tab indexes are 0-based. For
                            // example, diagram Number 2 becomes tab index 1.
                            DeviceEditor.SelectedIndex = faultDiagramItem.Diagram.Number - 1;

                            // Ищем ContentPresenter у которого свойство Content равно необходимому элементу схемы, а дальше вызываем у него
                            // метод BringIntoView(), для установления фокуса на данном ContentPresenter.
                            foreach (UIElement childUIElement in CurrentEditor.DiagramEditorZoomBox.EditorCanvas.Children)
                            {
                                // Finds the presenter on the canvas whose Content is the faulty
                                // item and scrolls it into view.
                                if (childUIElement is ContentPresenter cp && cp.Content == faultDiagramItem)
                                {
                                    cp.BringIntoView();
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ShowAboutDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var aboutDialog = new AboutDialog();
            // Concatenating a null Version produces an empty string, so in that case the dialog
            // shows "Версия " alone.
            aboutDialog.VersionString.Text = "Версия " + Version;
            aboutDialog.ShowDialog();
        }
    }
}
