/*
 * Lays out a block's connectors just outside its edges. Each child is a ContentPresenter whose
 * template holds a ConnectorControl named PART_Connector, and that control's Orientation picks the
 * side. Measuring gives every child unlimited room, so arranging can place each one by its natural
 * DesiredSize.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tumbleweed.Controls
{
    internal class ConnectorPanel : Panel
    {
        /// <summary>
        /// Vertical position of the first East or West connector; each later child sits one snap
        /// distance further down.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(double), typeof(ConnectorPanel));

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var i = 0;
            foreach (ContentPresenter child in InternalChildren)
            {
                if (child != null)
                {
                    // The cast needs every child's template to contain a ConnectorControl named
                    // PART_Connector.
                    var connector = (ConnectorControl)child.ContentTemplate.FindName("PART_Connector", child);

                    var x = double.NaN;
                    var y = double.NaN;

                    switch (connector.Orientation)
                    {
                        case ConnectorControl.OrientationType.East:
                            x = arrangeSize.Width;
                            // i counts every arranged child, whatever its side. Example: Offset
                            // 10, third child (i = 2), connector height 8 gives y = 10 +
                            // 2·SnapDistance − 4 + 0.5.
                            y = Offset + i * DiagramCanvas.SnapDistance - connector.DesiredSize.Height / 2.0 + 0.5;
                            break;

                        case ConnectorControl.OrientationType.West:
                            x = -connector.DesiredSize.Width;
                            y = Offset + i * DiagramCanvas.SnapDistance - connector.DesiredSize.Height / 2.0 + 0.5;
                            break;

                        case ConnectorControl.OrientationType.North:
                            x = connector.DesiredSize.Width + 0.5;
                            y = -connector.DesiredSize.Height;
                            break;

                        case ConnectorControl.OrientationType.South:
                            x = connector.DesiredSize.Width + 0.5;
                            y = arrangeSize.Height;
                            break;
                    }

                    // An Orientation outside the four cases leaves x and y at NaN, so that child
                    // goes to the panel's top-left corner.
                    if (double.IsNaN(x))
                        x = 0;
                    if (double.IsNaN(y))
                        y = 0;

                    child.Arrange(new Rect(new Point(x, y), child.DesiredSize));

                    i++;
                }
            }
            // The connectors lie on or beyond the panel's bounds, so the panel keeps exactly the
            // size it was given.
            return arrangeSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var prototypeAvailableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                child?.Measure(prototypeAvailableSize);
            }

            return base.MeasureOverride(availableSize);
        }
    }
}
