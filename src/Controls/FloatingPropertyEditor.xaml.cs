/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for FloatingPropertyEditor.xaml
    /// </summary>
    public partial class FloatingPropertyEditor : UserControl
    {
        public FloatingPropertyEditor()
        {
            InitializeComponent();
        }
    }
}
