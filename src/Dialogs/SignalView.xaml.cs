using System.Windows.Controls;

namespace Tumbleweed.Dialogs
{
    /// <summary>
    /// One device signal (SignalListViewModel.Signal) in the signal list: its name.
    /// </summary>
    public partial class SignalView : UserControl
    {
        public SignalView()
        {
            InitializeComponent();
        }
    }
}
