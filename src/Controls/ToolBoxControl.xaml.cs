using System.Windows.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for ToolBoxControl.xaml
    /// </summary>
    public partial class ToolBoxControl : UserControl
    {
        /// <summary>
        /// There is no code-behind logic; content and bindings come from the XAML.
        /// </summary>
        public ToolBoxControl()
        {
            InitializeComponent();
        }
    }
}
