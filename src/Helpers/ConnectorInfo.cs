/*
 * Value bundle of a diagram item's left and top offsets and size plus one connector's position and
 * orientation, with no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Helpers
{
    internal struct ConnectorInfo
    {
        public double DiagramItemLeft { get; set; }
        public double DiagramItemTop { get; set; }
        public Size DiagramItemSize { get; set; }
        public Point Position { get; set; }
        public ConnectorViewModel.ConnectorOrientation Orientation { get; set; }

    }
}
