/*
 * Shows a modal message owned by the main window. It reports how the dialog closed and whether the
 * user ticked the box to stop showing such messages.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tumbleweed.Dialogs
{
    public partial class MessageDialog
    {
        protected MessageDialog(string message)
        {
            InitializeComponent();
            MessageDialogText.Text = message;
            DisableMessageDialogCheckBox.IsChecked = false;
        }

        public static bool ShowMessage(string message, out bool isEnabled)
        {
            var infoWindow = new MessageDialog(message);
            infoWindow.Owner = Application.Current.MainWindow;
            // Closing from the window frame leaves DialogResult unset, so null becomes false; the
            // close button gives true.
            var result = infoWindow.ShowDialog() ?? false;
            // isEnabled starts as true and becomes false only when the box is checked, so an
            // indeterminate box leaves it true.
            isEnabled = true;
            if (infoWindow.DisableMessageDialogCheckBox.IsChecked != null)
                isEnabled = !(bool) infoWindow.DisableMessageDialogCheckBox.IsChecked;
            return result;
        }

        private void CloseMessageDialogButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
