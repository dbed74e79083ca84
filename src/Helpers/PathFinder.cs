using System;
using System.Collections.Generic;
using System.Windows;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Прокладка соединения из отрезков под прямым углом от выхода ко входу или к указателю мыши.
    /// </summary>
    internal static class PathFinder
    {
        /// <summary>
        /// Длина отрезка, которым линия выходит из коннектора при обходе элементов.
        /// </summary>
        private const double Margin = 10;

        /// <summary>
        /// Каждый вызов возвращает новый список. Без последнего отрезка (showLastLine = false) линия
        /// кончается на отступе перед коннектором-приёмником.
        /// </summary>
        public static List<Point> GetConnectionLine(ConnectorInfo source, ConnectorInfo sink, bool showLastLine)
        {
            Point start = source.Position;
            Point end = sink.Position;
            // Коннектор слева смотрит влево (-1), остальные вправо (+1)
            double sourceDirection = source.Orientation == ConnectorViewModel.ConnectorOrientation.Left ? -1 : 1;
            double sinkDirection = sink.Orientation == ConnectorViewModel.ConnectorOrientation.Left ? -1 : 1;
            Point startOut = new Point(start.X + sourceDirection * Margin, start.Y);
            Point endOut = new Point(end.X + sinkDirection * Margin, end.Y);

            var points = new List<Point> { start };

            if (sourceDirection == sinkDirection)
            {
                // Оба коннектора смотрят в одну сторону: общая вертикаль за дальним из них
                double x = sourceDirection > 0 ? Math.Max(startOut.X, endOut.X) : Math.Min(startOut.X, endOut.X);
                points.Add(new Point(x, start.Y));
                points.Add(new Point(x, end.Y));
            }
            else if ((endOut.X - startOut.X) * sourceDirection >= 0)
            {
                // Приёмник впереди источника: вертикаль посередине
                double x = (start.X + end.X) / 2;
                points.Add(new Point(x, start.Y));
                points.Add(new Point(x, end.Y));
            }
            else
            {
                // Приёмник позади источника: обход под обоими элементами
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
        /// Линия к точке, как к коннектору нулевого элемента с заданной ориентацией.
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
