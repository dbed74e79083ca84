using System.Windows; 
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for ApplicationToolbar.xaml
    /// </summary>
    public partial class ApplicationToolbar : UserControl
    {
        public ApplicationToolbar()
        {
            InitializeComponent();
        }

        private void CompilerErrorsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // All newly selected entries, not just one, are passed to the static command that
            // brings faulty items into view. It starts from the toolbar, so it reaches the page
            // wherever the focus is.
            DiagramViewModel.BringIntoViewFaultyDiagramItem.Execute(e.AddedItems, this);
        }

        /// <summary>
        /// The editor of the current sheet, or null. The editor gives up focus when the mouse leaves
        /// it, so the buttons' commands are sent to it rather than to the focused element; the
        /// page's own commands reach the page from there as well.
        /// </summary>
        DiagramEditorControl CurrentEditor
        {
            get
            {
                DependencyObject page = this;
                while (page != null && !(page is ProjectEditorPage))
                {
                    page = VisualTreeHelper.GetParent(page);
                }
                return (page as ProjectEditorPage)?.CurrentEditor;
            }
        }

        private void ToolBar_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CurrentEditor is DiagramEditorControl editor && e.Command is RoutedCommand command)
            {
                e.CanExecute = command.CanExecute(e.Parameter, editor);
                e.Handled = true;
            }
        }

        private void ToolBar_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (CurrentEditor is DiagramEditorControl editor && e.Command is RoutedCommand command)
            {
                command.Execute(e.Parameter, editor);
                e.Handled = true;
            }
        }
    }
}
