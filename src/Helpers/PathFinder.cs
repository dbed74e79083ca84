using System;
using System.Collections.Generic;
using System.Windows;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Routes a connection of right-angled segments from an output to an input or to the mouse pointer.
    /// </summary>
    internal static class PathFinder
    {
        /// <summary>
        /// Length of the segment by which the line leaves a connector when going around elements.
        /// </summary>
        private const double Margin = 10;

        /// <summary>
        /// Each call returns a new list. Without the last segment (showLastLine = false) the line
        /// ends at the margin before the sink connector.
        /// </summary>
        public static List<Point> GetConnectionLine(ConnectorInfo source, ConnectorInfo sink, bool showLastLine)
        {
            Point start = source.Position;
            Point end = sink.Position;
            // A connector on the left faces left (-1), the others right (+1)
            double sourceDirection = source.Orientation == ConnectorViewModel.ConnectorOrientation.Left ? -1 : 1;
            double sinkDirection = sink.Orientation == ConnectorViewModel.ConnectorOrientation.Left ? -1 : 1;
            Point startOut = new Point(start.X + sourceDirection * Margin, start.Y);
            Point endOut = new Point(end.X + sinkDirection * Margin, end.Y);

            var points = new List<Point> { start };

            if (sourceDirection == sinkDirection)
            {
                // Both connectors face the same way: a shared vertical beyond the farther one
                double x = sourceDirection > 0 ? Math.Max(startOut.X, endOut.X) : Math.Min(startOut.X, endOut.X);
                points.Add(new Point(x, start.Y));
                points.Add(new Point(x, end.Y));
            }
            else if ((endOut.X - startOut.X) * sourceDirection >= 0)
            {
                // Sink ahead of the source: a vertical in the middle
                double x = (start.X + end.X) / 2;
                points.Add(new Point(x, start.Y));
                points.Add(new Point(x, end.Y));
            }
            else
            {
                // Sink behind the source: go around below both elements
                double y = Math.Max(source.DiagramItemTop + source.DiagramItemSize.Height,
                    sink.DiagramItemTop + sink.DiagramItemSize.Height) + Margin;
                points.Add(startOut);
                points.Add(new Point(startOut.X, y));
                points.Add(new Point(endOut.X, y));
                points.Add(endOut);
            }

            if (showLastLine)
            {
                points.Add(end);
            }
            else if (points[points.Count - 1] != endOut)
            {
                points.Add(endOut);
            }

            return points;
        }

        /// <summary>
        /// Line to a point, as to the connector of a zero-size element with the given orientation.
        /// </summary>
        public static List<Point> GetConnectionLine(ConnectorInfo source, Point sinkPoint, ConnectorViewModel.ConnectorOrientation preferredOrientation)
        {
            var sink = new ConnectorInfo
            {
                DiagramItemLeft = sinkPoint.X,
                DiagramItemTop = sinkPoint.Y,
                DiagramItemSize = new Size(0, 0),
                Position = sinkPoint,
                Orientation = preferredOrientation
            };

            return GetConnectionLine(source, sink, true);
        }
    }
}
