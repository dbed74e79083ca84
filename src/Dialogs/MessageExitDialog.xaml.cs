/*
 * Asks what to do about unsaved work and returns Save, Cancel or ContinueEditing. The answer
 * travels through the static result field: ShowMessage resets it, shows the dialog modally, and
 * then reads whatever a button handler stored before closing.
 */
using System.Windows;
using System.Windows.Controls;


namespace Tumbleweed.Dialogs
{
    public partial class MessageExitDialog : Window
    {

        public string Text { get; private set; }
        public MessageExitDialog(string message)
        {
            InitializeComponent();
            tbMes.Text = message;
        }

        /// <summary>
        /// Set back to ContinueEditing on each call, so closing by the window frame continues
        /// editing.
        /// </summary>
        public static Result result = Result.ContinueEditing;

        public static Result ShowMessage(string message)
        {
            var dlg = new MessageExitDialog(message);
            result = Result.ContinueEditing;
            dlg.ShowDialog();
            return result;
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            result = Result.Save;
            Close();
        }
        private void ContinueEditing(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            result = Result.ContinueEditing;
            Close();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            // Unlike the other two buttons, Cancel sets no DialogResult. ShowMessage reads only
            // result, so the returned answer is unaffected.
            result = Result.Cancel;
            Close();
        }

        public enum Result
        {
            Save, 
            Cancel,
            ContinueEditing
        }
    }

}
