/*
 * Hosts one diagram sheet, driving the DiagramViewModel in its DataContext. It maps routed
 * commands (clipboard, undo, z-order, alignment, drawing modes, subsystem and attribute editors)
 * onto the view model, and handles arrow-key nudging, paste-mode clicks, middle-button panning and
 * focus. Most handlers reach the canvas through DiagramEditorZoomBox.EditorCanvas, which is set
 * only once the canvas has loaded. Pasting takes two steps: the Paste command shows a preview, and
 * the next click or Escape ends paste mode.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Tumbleweed.Controls;
using Tumbleweed.Dialogs;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for DiagramEditorControl.xaml
    /// </summary>
    public partial class DiagramEditorControl : UserControl
    {
        public DiagramEditorControl()
        {
            InitializeComponent();
            // Bound values in this control are formatted with the user's UI culture rather than
            // WPF's default language.
            Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
        }

        private void DiagramCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // The other handlers reach the canvas through this property. Focusing the canvas lets
            // arrow keys and shortcuts work at once.
            DiagramEditorZoomBox.EditorCanvas = sender as DiagramCanvas;
            DiagramEditorZoomBox.EditorCanvas.Focus();
        }

        private void DiagramEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Text boxes keep arrow keys and Escape for caret movement and editing, rather than
            // moving parts; so do the fields of the floating editor, which lies over the canvas in
            // the scroll viewer, not in the canvas.
            if (e.OriginalSource is TextBox || DiagramEditorZoomBox.EditorCanvas.FloatingEditor?.IsKeyboardFocusWithin == true)
            {
                return;
            }
            // Each arrow key moves by one snap distance. For example, Left gives deltaX =
            // −SnapDistance and deltaY = 0. Escape reaches the move below with both deltas at
            // zero.
            double deltaX = 0, deltaY = 0;

            switch (e.Key)
            {
                case Key.Up:
                    deltaY = -DiagramCanvas.SnapDistance;
                    break;

                case Key.Down:
                    deltaY = DiagramCanvas.SnapDistance;
                    break;

                case Key.Left:
                    deltaX = -DiagramCanvas.SnapDistance;
                    break;

                case Key.Right:
                    deltaX = DiagramCanvas.SnapDistance;
                    break;

                case Key.Escape:
                    if (DiagramVM.Mode == DiagramViewModel.EditorMode.Paste)
                    {
                        DiagramEditorZoomBox.EditorCanvas.DeletePastePreview();
                        DiagramVM.Mode = DiagramViewModel.EditorMode.Selection;
                    }
                    break;

                default:
                    // Any other key is left unhandled, so normal key processing goes on.
                    return;
            }

            // Wrapping the step in drag start and completion sends a keyboard move down the same
            // path as a mouse drag. The first selected block stands for the whole drag, since a
            // selected connection is no block.
            if (DiagramVM.SelectedItems.OfType<DiagramEntityViewModel>().FirstOrDefault() is DiagramEntityViewModel item)
            {
                DiagramVM.ItemDragStarted(item);
                DiagramVM.MoveEntity(deltaX, deltaY, true);
                DiagramVM.ItemDragCompleted(item);
            }
            // The key is marked handled even when no block is selected. This keeps arrow keys from
            // scrolling the viewer or moving focus.
            e.Handled = true;
        }

        /// <summary>
        /// The last mouse point of a middle-button pan, taken relative to the main window. It is
        /// set on middle-button down and moved forward at each pan step.
        /// </summary>
        Point? pointOfMiddleMouseButtonDown;

        private void DiagramEditor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click inside the floating editor, its drop-downs included, keeps its focus there.
            if (DiagramEditorZoomBox.EditorCanvas.FloatingEditor?.IsMouseOver != true)
                ((UIElement)sender).Focus();

            // The point is taken relative to the main window, not the canvas, because the canvas
            // shifts as it scrolls and canvas-relative deltas would change during the pan.
            if (e.ChangedButton == MouseButton.Middle)
            {
                // MouseDown with the middle button is used to scroll the diagram
                pointOfMiddleMouseButtonDown = e.GetPosition(Application.Current.MainWindow);
            }

            // In paste mode any click ends the mode. Only a click on bare canvas pastes, at the
            // click point; the preview is removed either way. The click goes no further, so the
            // canvas does not clear the pasted selection.
            if (DiagramVM.Mode == DiagramViewModel.EditorMode.Paste)
            {
                // This is true only when the canvas itself, not a block or connection on it, is
                // under the mouse.
                if (DiagramEditorZoomBox.EditorCanvas.IsMouseDirectlyOver)
                {
                    DiagramVM.Paste(e.GetPosition(DiagramEditorZoomBox.EditorCanvas));
                }
                DiagramEditorZoomBox.EditorCanvas.DeletePastePreview();
                DiagramVM.Mode = DiagramViewModel.EditorMode.Selection;
                e.Handled = true;
            }
        }

        private void DiagramEditor_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Panning happens only while the pointer is over bare canvas and after a middle-button
            // press has been recorded. Dragging across a block does not scroll.
            if (e.MiddleButton == MouseButtonState.Pressed && e.OriginalSource == DiagramEditorZoomBox.EditorCanvas && pointOfMiddleMouseButtonDown.HasValue)
            {
                // If the middle mouse button is pressed and we are dragging
                // the mouse around, then we are trying to scroll the diagram.
                // Compute the deltas and move the viewport.

                Point currentMousePoint = e.GetPosition(Application.Current.MainWindow);
                // Example: pressed at (100, 50), now at (110, 45), gives deltas (10, −5).
                // Subtracting them from the offsets makes the content follow the mouse.
                double deltaX = currentMousePoint.X - pointOfMiddleMouseButtonDown.Value.X;
                double deltaY = currentMousePoint.Y - pointOfMiddleMouseButtonDown.Value.Y;

                if (deltaX != 0 || deltaY != 0)
                {
					ScrollViewer scrollViewer = DiagramEditorZoomBox.ScrollViewer;

					// The move is scaled by the zoom. At Scale 2, a 10-unit mouse move scrolls 20.
					deltaX *= DiagramEditorZoomBox.Scale;
					deltaY *= DiagramEditorZoomBox.Scale;

					scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - deltaX);
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - deltaY);

                    // The reference point moves forward, so the next event measures only the new
                    // motion and deltas don't pile up.
                    pointOfMiddleMouseButtonDown = currentMousePoint;
                }
            }
        }

        /// <summary>
        /// Focus leaves the editor when the mouse leaves it, but only if the editor element itself
        /// holds focus, not a child. ApplicationToolbar sends its commands straight to the editor
        /// for this reason.
        /// </summary>
        private void DiagramEditor_MouseLeave(object sender, MouseEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe.IsFocused)
            {
                fe.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// This is null when the DataContext is not a DiagramViewModel. HasSelectedItems and the
        /// undo and redo checks test for that.
        /// </summary>
        DiagramViewModel DiagramVM { get { return this.DataContext as DiagramViewModel; } }
        bool HasSelectedItems { get { return DiagramVM != null && DiagramVM.SelectedItems.Count > 0; } }

        // Command Bindings

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.RemoveSelectedItemsCommand.Execute(null);
            e.Handled = true;
        }
        private void Delete_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasSelectedItems;
        }
        /// <summary>
        /// The copy has to come first, while the items are still selected; removing them first
        /// would leave nothing to copy.
        /// </summary>
        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.CopySelectionToClipboardCommand.Execute(null);
            DiagramVM.RemoveSelectedItemsCommand.Execute(null);
            e.Handled = true;
        }
        private void Cut_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasSelectedItems;
        }
        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.CopySelectionToClipboardCommand.Execute(null);
            e.Handled = true;
        }
        private void Copy_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasSelectedItems;
        }

        /// <summary>
        /// This only shows the preview and enters paste mode. The paste itself happens in
        /// PreviewMouseDown on a click over bare canvas, and Escape cancels it.
        /// </summary>
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramEditorZoomBox.EditorCanvas.ShowPastePreview();
            e.Handled = true;
        }
        private void Paste_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the clipboard holds XAML data, whatever the selection is.
            e.CanExecute = Clipboard.ContainsData(DataFormats.Xaml);
        }
        private void Order_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HasSelectedItems;
        }
        /// <summary>
        /// Toggles the mode: running this command twice returns to Selection. The text drawing mode
        /// below works the same way.
        /// </summary>
        private void SetRectangleDrawingMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DiagramVM.Mode == DiagramViewModel.EditorMode.RectangleDrawing)
            {
                DiagramVM.Mode = DiagramViewModel.EditorMode.Selection;
            }
            else
            {
                DiagramVM.Mode = DiagramViewModel.EditorMode.RectangleDrawing;
            }
        }
        private void SetTextDrawingMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DiagramVM.Mode == DiagramViewModel.EditorMode.TextDrawing)
            {
                DiagramVM.Mode = DiagramViewModel.EditorMode.Selection;
            }
            else
            {
                DiagramVM.Mode = DiagramViewModel.EditorMode.TextDrawing;
            }
        }
        private void SetSelectionMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.Mode = DiagramViewModel.EditorMode.Selection;
        }
        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.SelectAllItemsCommand.Execute(null);
            e.Handled = true;
        }

        private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.Redo();
            e.Handled = true;
        }
        private void Redo_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramVM != null && DiagramVM.CanRedo();
        }
        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.Undo();
            e.Handled = true;
        }
        private void Undo_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramVM != null && DiagramVM.CanUndo;
        }

        private void BringForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.BringForwardSelectedItems();
            e.Handled = true;
        }
        private void BringToFront_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.BringToFrontSelectedItems();
            e.Handled = true;
        }
        private void SendBackward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.SendBackwardSelectedItems();
            e.Handled = true;
        }
        private void SendToBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.SendToBackSelectedItems();
            e.Handled = true;
        }
        private void AlignTop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.AlignSelectedItemsOnTop();
            e.Handled = true;
        }
        private void AlignBottom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.AlignSelectedItemsOnBottom();
            e.Handled = true;
        }
        private void AlignLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.AlignSelectedItemsOnLeft();
            e.Handled = true;
        }
        private void CentreVertically_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.CentreSelectedItemsVertically();
            e.Handled = true;
        }
        private void CentreHorizontally_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.CentreSelectedItemsHorizontally();
            e.Handled = true;
        }
        private void AlignRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.AlignSelectedItemsOnRight();
            e.Handled = true;
        }
        private void Align_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Aligning needs a selected block: a selected connection alone has no edges.
            e.CanExecute = DiagramVM != null && DiagramVM.SelectedItems.OfType<DiagramEntityViewModel>().Any();
        }

        private void AttachOscillographProbe_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramVM.AttachOscillographProbeToSelectedConnection();
            e.Handled = true;
        }

        // Subsystem editor

        SubsystemEditorWindow subsystemEditorWindow;

        /// <summary>
        /// A new window is opened on each run, and the field keeps only the latest one. The window
        /// edits the subsystem's inner diagram, with the main window as its owner. A parameter that
        /// is not a subsystem opens nothing, but the command is still marked handled.
        /// </summary>
        private void ShowSubsystemEditor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var subsystemViewModel = e.Parameter as DiagramSubsystemViewModel;
            if (subsystemViewModel != null)
            {
                subsystemEditorWindow = new SubsystemEditorWindow();
                subsystemEditorWindow.Owner = Application.Current.MainWindow;
                subsystemEditorWindow.SubsystemEditor.DataContext = subsystemViewModel.DiagramVM;
                subsystemEditorWindow.Show();
            }
            e.Handled = true;
        }

        // Attribute editor

        private void ShowFloatingItemAttributeEditor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a block view model shows no editor, but the command is still
            // marked handled.
            var itemViewModel = e.Parameter as DiagramEntityViewModel;
            if (itemViewModel != null)
            {
				DiagramEditorZoomBox.EditorCanvas.ShowFloatingItemAttributeEditor(itemViewModel);
			}
			e.Handled = true;
        }

        // Refresh after element drag

        private void NotifyOfElementDragCompletion_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The offsets are saved first, so that any scrolling caused by the two synthetic wheel
            // events below can be undone afterwards. The wheel round trip runs the wheel handling
            // of the canvas and its ancestors, letting them update after a drag.
            var horizontalOffset = DiagramEditorZoomBox.ScrollViewer.HorizontalOffset;
            var verticalOffset = DiagramEditorZoomBox.ScrollViewer.VerticalOffset;

            // Raise a mouse wheel up event and then undo it with a mouse wheel down event

            MouseWheelEventArgs wheelEvent = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, Mouse.MouseWheelDeltaForOneLine);
            // RoutedEvent must be set before raising. The notch up and the notch down cancel out.
            wheelEvent.RoutedEvent = MouseWheelEvent;
            DiagramEditorZoomBox.EditorCanvas.RaiseEvent(wheelEvent);

            wheelEvent = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, -Mouse.MouseWheelDeltaForOneLine);
            wheelEvent.RoutedEvent = MouseWheelEvent;
            DiagramEditorZoomBox.EditorCanvas.RaiseEvent(wheelEvent);
            
            // Restoring the saved offsets leaves the view where it was before the wheel events.
            DiagramEditorZoomBox.ScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            DiagramEditorZoomBox.ScrollViewer.ScrollToVerticalOffset(verticalOffset);

            e.Handled = true;
        }

        private void EditorScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The zoom box gets a right margin of 17 when the vertical scroll bar shows, and a
            // bottom margin of 17 when the horizontal one shows; otherwise each is 0. This keeps
            // the zoom box clear of the visible bars, and its left and top margins stay unchanged.
            double verticalScrollBarWidth = ((ScrollViewer)sender).ComputedVerticalScrollBarVisibility == Visibility.Visible ? 17.0 : 0.0;
            double horizontalScrollBarWidth = ((ScrollViewer)sender).ComputedHorizontalScrollBarVisibility == Visibility.Visible ? 17.0 : 0.0;
            DiagramEditorZoomBox.Margin = new Thickness(DiagramEditorZoomBox.Margin.Left, DiagramEditorZoomBox.Margin.Top, verticalScrollBarWidth, horizontalScrollBarWidth);
        }
    }
}
