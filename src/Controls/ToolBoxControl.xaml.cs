using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for ToolBoxControl.xaml
    /// </summary>
    public partial class ToolBoxControl : UserControl
    {
        /// <summary>
        /// Content and bindings come from the XAML; the code-behind focuses a library item and starts
        /// the drag of its block.
        /// </summary>
        public ToolBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click focuses the library item, so that F1 (ApplicationCommands.Help, which reads
        /// Help.Topic from the focused element) shows the help topic of its block.
        /// </summary>
        private void ToolBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = ((UIElement)sender).Focus();
        }

        /// <summary>
        /// Moving the mouse with the left button held over a library item drags its block type and
        /// size onto the sheet.
        /// </summary>
        private void ToolBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            var data = (ToolBoxData)((FrameworkElement)sender).DataContext;
            DragDrop.DoDragDrop((DependencyObject)sender,
                new DragObject { ContentType = data.ElementType, DesiredSize = new Size(data.Width, data.Height) },
                DragDropEffects.Copy);
        }
    }
}
