using System.Windows;
using System.Windows.Controls;
using Tumbleweed.Dialogs;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// This is the user control that will allow the user to view/modify a Property.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class DiagramEntityPropertyEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramEntityPropertyEditor"/> class.
        /// </summary>
        public DiagramEntityPropertyEditor()
        {
            InitializeComponent();
            // WPF formats bound values as en-US unless Language is set. The culture is read only
            // once, here, and child elements inherit it.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
        }

        /// <summary>
        /// Picks a device signal for the input signal: the result is the signal's ElementIndex.
        /// </summary>
        private void SelectSignal_Click(object sender, RoutedEventArgs e)
        {
            var signal = (Signal)((FrameworkElement)sender).DataContext;
            var dialog = new SelectSignalDialog(signal) { Owner = Window.GetWindow(this) };
            if (dialog.ShowDialog() == true && dialog.SelectedItem != null)
                signal.ElementIndex = dialog.SelectedItem.ElementIndex;
        }

        /// <summary>
        /// Associates the internal input with the chosen internal output.
        /// </summary>
        private void SelectInternalSinkSignal_Click(object sender, RoutedEventArgs e)
        {
            var input = (InternalSourceSignal)((FrameworkElement)sender).DataContext;
            var dialog = new SelectInternalSinkSignalDialog { Owner = Window.GetWindow(this), SourceSignal = input };
            if (dialog.ShowDialog() == true && dialog.SelectedItem is InternalSinkSignal output)
            {
                output.AssociateWithInput(input);
                // The link is saved in the input's XML but not recorded in history: the diagram is marked changed.
                input.DiagramEntity.Diagram.HasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// Associates the variable value with the chosen variable.
        /// </summary>
        private void SelectVariable_Click(object sender, RoutedEventArgs e)
        {
            var value = (VariableValue)((FrameworkElement)sender).DataContext;
            var dialog = new SelectVariableDialog(value) { Owner = Window.GetWindow(this) };
            if (dialog.ShowDialog() == true && dialog.SelectedItem != null)
            {
                dialog.SelectedItem.AssociateWithValue(value);
                value.DiagramEntity.Diagram.HasUnsavedChanges = true;
            }
        }
    }
}
