using System.Windows.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for PastePreview.xaml
    /// </summary>
    public partial class PastePreview : UserControl
    {
        /// <summary>
        /// All appearance comes from the XAML; this class adds no behavior.
        /// </summary>
        public PastePreview()
        {
            InitializeComponent();
        }
    }
}
