using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// The sheet's panel (items panel of the editor's ItemsControl). It takes blocks dropped from the
    /// library, leads a new connection after the mouse, selects by click and rubber band, moves items
    /// by their thumbs, draws rectangles and text boxes, and shows the paste preview and the floating
    /// attribute editor on its adorner layer, since the children of an items panel are the items.
    /// </summary>
    public class DiagramCanvas : Canvas
    {
        /// <summary>
        /// Grid step of the sheet: connectors sit Index * 25 apart (ConnectorViewModel.ConnectorInfo).
        /// </summary>
        public const double SnapDistance = 25;

        Size extent;
        Point? dragStartPoint;
        ElementAdorner band, pastePreview, floatingEditor;

        DiagramViewModel DiagramVM => DataContext as DiagramViewModel;

        public DiagramCanvas()
        {
            AllowDrop = true;
            // The item templates' thumbs move the selection as one drag step.
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((sender, e) => DiagramVM.ItemDragStarted(ThumbItem(e))));
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler((sender, e) => DiagramVM.MoveEntity(e.HorizontalChange, e.VerticalChange, true)));
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((sender, e) => DiagramVM.ItemDragCompleted(ThumbItem(e))));
        }

        static DiagramEntityViewModel ThumbItem(RoutedEventArgs e) => (DiagramEntityViewModel)((FrameworkElement)e.OriginalSource).DataContext;

        /// <summary>
        /// The sheet is as large as its items reach, so the scroll viewer can scroll to all of them.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            return extent = Extent();
        }

        /// <summary>
        /// Items move through Canvas.Left/Top, which only rearranges the panel, so the extent is
        /// checked here and measured again when it has changed.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Extent() != extent)
            {
                InvalidateMeasure();
            }
            return base.ArrangeOverride(arrangeSize);
        }

        Size Extent()
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                width = Math.Max(width, (double.IsNaN(GetLeft(child)) ? 0 : GetLeft(child)) + child.DesiredSize.Width);
                height = Math.Max(height, (double.IsNaN(GetTop(child)) ? 0 : GetTop(child)) + child.DesiredSize.Height);
            }
            // One cell more leaves room for the connectors outside the rightmost and lowest blocks.
            return new Size(width + SnapDistance, height + SnapDistance);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (e.Data.GetData(typeof(DragObject)) is DragObject dragObject)
            {
                // The block is centred on the drop point and put on the grid.
                DiagramEntityViewModel item = DiagramEntityViewModel.CreateFromDragObject(dragObject, DiagramVM);
                Size size = dragObject.DesiredSize ?? new Size();
                Point point = e.GetPosition(this);
                item.Left = Math.Max(0, Math.Round((point.X - size.Width / 2) / DiagramViewModel.GridCellWidth) * DiagramViewModel.GridCellWidth);
                item.Top = Math.Max(0, Math.Round((point.Y - size.Height / 2) / DiagramViewModel.GridCellHeight) * DiagramViewModel.GridCellHeight);
                DiagramVM.AddItemCommand.Execute(item);
                DiagramVM.FixAddAction(item.Id);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any click on the sheet closes the floating editor, which lies outside the canvas.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            Remove(ref floatingEditor);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (DiagramVM.NewConnection != null)
            {
                // A ConnectorControl has just started the connection: the canvas keeps the mouse
                // until the button is released.
                CaptureMouse();
            }
            else if (e.OriginalSource == this)
            {
                // On the bare sheet a drag selects by rubber band, or draws in the drawing modes.
                if (DiagramVM.Mode == DiagramViewModel.EditorMode.Selection)
                {
                    DiagramVM.ClearSelectionCommand.Execute(null);
                }
                dragStartPoint = e.GetPosition(this);
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point point = e.GetPosition(this);
            if (DiagramVM.NewConnection != null)
            {
                DiagramVM.NewConnection.DrawToPoint(point);
            }
            else if (dragStartPoint.HasValue)
            {
                var rect = new Rect(dragStartPoint.Value, point);
                band ??= Show(new Rectangle { Stroke = SystemColors.HighlightBrush }, false);
                band.Child.Margin = new Thickness(rect.Left, rect.Top, 0, 0);
                band.Child.Width = rect.Width;
                band.Child.Height = rect.Height;
            }
            else if (pastePreview != null)
            {
                pastePreview.Child.Margin = PastePoint(point);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Point point = e.GetPosition(this);
            if (DiagramVM.NewConnection != null)
            {
                DiagramVM.CompleteNewConnection(ConnectorAt(point));
            }
            else if (dragStartPoint.HasValue)
            {
                var rect = new Rect(dragStartPoint.Value, point);
                if (DiagramVM.Mode == DiagramViewModel.EditorMode.Selection)
                {
                    SelectWithin(rect);
                }
                else
                {
                    Draw(rect);
                }
                dragStartPoint = null;
                Remove(ref band);
            }
            ReleaseMouseCapture();
        }

        /// <summary>
        /// The connector under the point, looked up through everything there, since the new
        /// connection itself ends under the mouse.
        /// </summary>
        ConnectorViewModel ConnectorAt(Point point)
        {
            ConnectorViewModel connector = null;
            VisualTreeHelper.HitTest(this, null, result =>
            {
                connector = (result.VisualHit as FrameworkElement)?.DataContext as ConnectorViewModel;
                return connector == null ? HitTestResultBehavior.Continue : HitTestResultBehavior.Stop;
            }, new PointHitTestParameters(point));
            return connector;
        }

        void SelectWithin(Rect rect)
        {
            foreach (FrameworkElement child in InternalChildren)
            {
                Rect bounds = child.TransformToAncestor(this).TransformBounds(VisualTreeHelper.GetDescendantBounds(child));
                if (rect.Contains(bounds) && child.DataContext is DiagramItemViewModelBase item)
                {
                    item.IsSelected = true;
                }
            }
        }

        void Draw(Rect rect)
        {
            DiagramGraphicalElementViewModel item = DiagramVM.Mode == DiagramViewModel.EditorMode.RectangleDrawing ?
                DiagramGraphicalElementViewModel.CreateRectangle(DiagramVM) : DiagramGraphicalElementViewModel.CreateTextBox(DiagramVM);
            item.Left = rect.Left;
            item.Top = rect.Top;
            item.Width = Math.Max(rect.Width, item.MinWidth);
            item.Height = Math.Max(rect.Height, item.MinHeight);
            DiagramVM.AddItemCommand.Execute(item);
            DiagramVM.FixAddAction(item.Id);
        }

        /// <summary>
        /// Shows the clipboard's items in a preview that follows the mouse without taking it; the
        /// editor pastes them at the next click on the bare sheet (DiagramVM.Paste), which puts them
        /// on the grid cell of the click, as the preview is here.
        /// </summary>
        public void ShowPastePreview()
        {
            try
            {
                DiagramVM.PreparePastePreviewFromClipboard(out IList<DiagramItemViewModelBase> items, out Size size);
                DeletePastePreview();
                pastePreview = Show(new PastePreview { DataContext = items, Width = size.Width, Height = size.Height, Margin = PastePoint(Mouse.GetPosition(this)) }, false);
            }
            catch (DiagramViewModel.Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void DeletePastePreview()
        {
            Remove(ref pastePreview);
        }

        static Thickness PastePoint(Point point) =>
            new Thickness(Math.Floor(point.X / DiagramViewModel.GridCellWidth) * DiagramViewModel.GridCellWidth,
                          Math.Floor(point.Y / DiagramViewModel.GridCellHeight) * DiagramViewModel.GridCellHeight, 0, 0);

        /// <summary>
        /// The floating editor while it is shown, else null.
        /// </summary>
        internal FrameworkElement FloatingEditor => floatingEditor?.Child;

        /// <summary>
        /// Shows the item's attributes beside it, until the next click on the sheet.
        /// </summary>
        internal void ShowFloatingItemAttributeEditor(DiagramEntityViewModel item)
        {
            Remove(ref floatingEditor);
            var editor = new FloatingPropertyEditor { DataContext = item, Background = SystemColors.ControlBrush,
                                                      Margin = new Thickness(item.Left + item.Width + SnapDistance, item.Top, 0, 0) };
            // Bound, so that Undo and Redo, which replace the item's Attributes, show in the editor.
            editor.PropertyEditorFloatingContent.SetBinding(ContentControl.ContentProperty, nameof(item.Attributes));
            floatingEditor = Show(editor, true);
        }

        /// <summary>
        /// The sheet drawn at its own size, for printing.
        /// </summary>
        public ImageSource GetImageSource()
        {
            // A brush of the canvas leaves out its place and zoom in the editor.
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(this) { Viewbox = new Rect(RenderSize), ViewboxUnits = BrushMappingMode.Absolute }, null, new Rect(RenderSize));
            }
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(RenderSize.Width), (int)Math.Ceiling(RenderSize.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        ElementAdorner Show(FrameworkElement child, bool isHitTestVisible)
        {
            var adorner = new ElementAdorner(this, child) { IsHitTestVisible = isHitTestVisible };
            AdornerLayer.GetAdornerLayer(this).Add(adorner);
            return adorner;
        }

        void Remove(ref ElementAdorner adorner)
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(this).Remove(adorner);
                adorner = null;
            }
        }

        /// <summary>
        /// Holds one element over the canvas, placed by the element's margin in canvas coordinates.
        /// </summary>
        class ElementAdorner : Adorner
        {
            public readonly FrameworkElement Child;

            public ElementAdorner(UIElement canvas, FrameworkElement child) : base(canvas)
            {
                Child = child;
                AddVisualChild(child);
            }

            protected override int VisualChildrenCount => 1;
            protected override Visual GetVisualChild(int index) => Child;

            protected override Size MeasureOverride(Size constraint)
            {
                Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                Child.Arrange(new Rect(Child.DesiredSize));
                return finalSize;
            }
        }
    }
}
