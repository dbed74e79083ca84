using System.Windows.Input;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Dialogs
{
    /// <summary>
    /// Сontains the dialog for selecting a print preview and settings.
    /// </summary>
    public partial class PrintPreviewDialog
    {
        #region Commands

        /// <summary>
        /// Specifies the <see cref="RoutedUICommand"/> for the Print function.
        /// </summary>
        public static readonly RoutedUICommand PrintCommand = new RoutedUICommand("Печать",
            "PrintCommand", typeof(PrintPreviewDialog));

        #endregion

        #region Private properties

        /// <summary>
        /// Gets the current instance of <see cref="PrintPreviewDialog"/> view model.
        /// </summary>
        private PrintPreviewDialogViewModel viewModel =>
            this.DataContext as PrintPreviewDialogViewModel;

        #endregion

        #region Construction and initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreviewDialog"/> class.
        /// </summary>
        public PrintPreviewDialog()
        {
            this.InitializeComponent();
        }


        #endregion

        #region Event handling

        /// <summary>
        /// Called when the <see cref="PrintCommand"/> is executed.
        /// </summary>
        private void OnPrintCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Requires DataContext to be a PrintPreviewDialogViewModel; otherwise viewModel is
            // null and this throws.
            this.viewModel.Print();
            e.Handled = true;
        }

        /// <summary>
        /// The wheel changes the diagram scale by one step per event instead of scrolling. A delta
        /// of zero changes nothing, and the event is handled either way.
        /// </summary>
        private void Page_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
                viewModel.IncrementDiagramScale();
            else if (e.Delta < 0)
                viewModel.DecrementDiagramScale();
            e.Handled = true;
        }
        #endregion
    }
}
