/*
 * Edits simulation settings through a Simulator set as the DataContext. The dialog closes with a
 * true result to start or a false result to cancel.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using Tumbleweed.Helpers;


namespace Tumbleweed.Dialogs
{
    public partial class SimulationDialog : Window
    {
        public SimulationDialog()
        {
            InitializeComponent();
        }


        private void SelectOscillogram_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Filter = "Files (*.cff)|*.cff",
                Title = @"Сохранить осциллограмму в ..."
            };

            // The chosen path is written to the Simulator only if the user confirms the save
            // dialog; cancelling keeps the previous file name.
            if (saveFileDialog.ShowDialog() == true)
                (DataContext as Tumbleweed.Helpers.Simulator).OscillogramFilename = saveFileDialog.FileName;
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
