using System.Windows; 
using System.Windows.Controls;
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
            // brings faulty items into view.
            DiagramViewModel.BringIntoViewFaultyDiagramItem.Execute(e.AddedItems, null);
        }
    }
}
