using System.Windows.Controls;

namespace Tumbleweed.Dialogs
{
    /// <summary>
    /// One imported signal (ImportSignal): its name and the device signal chosen for it; entries
    /// that match the imported name are shown green.
    /// </summary>
    public partial class ImportSignalView : UserControl
    {
        public ImportSignalView()
        {
            InitializeComponent();
        }
    }
}
