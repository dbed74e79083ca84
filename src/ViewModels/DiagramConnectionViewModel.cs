/*
 * Models a wire between two element connectors. It keeps the route as a list of points, turns that
 * list into a WPF path geometry, and saves and loads both as XML attributes. A connection starts
 * at one connector and follows the pointer through DrawToPoint until ConnectToConnector completes
 * it, reversing the ends if the wire was begun at an input. Once both ends are set, moving or
 * resizing either connector's element reroutes it through PathFinder, and each new route also
 * repositions the probes on this connection. MarkIntersections rebuilds the drawn geometry from
 * the points, adding hops and dots where other connections in the diagram cross.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    internal sealed class DiagramConnectionViewModel : DiagramItemViewModelBase
    {
        public const string ItemName = "Connection";

        private const string GeometrySpecAttributeName = "Geometry";
        private const string SourceIdAttributeName = "SourceId";
        private const string SinkIdAttributeName = "SinkId";
        private const string SourceConnectorNameAttributeName = "SourceConnectorName";
        private const string SinkConnectorNameAttributeName = "SinkConnectorName";

        /// <summary>
        /// These are the two ends; each setter subscribes to the connector's parent element, so
        /// moving that element reroutes the wire.
        /// </summary>
        private ConnectorViewModel sourceConnector;
        private ConnectorViewModel sinkConnector;
        /// <summary>
        /// Route points in drawing order from the source end; the steps between consecutive points
        /// are the segments that MarkIntersections and the segment-dragging methods work on.
        /// </summary>
        private List<Point> connectionPoints;
        private PathGeometry connectionGeometry;
        private double connectionThickness = 2;

        /// <summary>
        /// Tolerances used when finding and dragging segments; the nested Segment class compares
        /// coordinates exactly instead.
        /// </summary>
        private const double verticalityTolerance = 0.001;
        private const double horizontalityTolerance = 0.001;
        /// <summary>
        /// Radius of the half-circle hop drawn where an unjoined connection crosses, and of the dot
        /// drawn where a connection sharing a connector crosses.
        /// </summary>
        private const double skewArcSize = 3;
        private const double intersectionDotSize = 1.5;

        public ConnectorViewModel SourceConnector
        {
            get { return sourceConnector; }
            set
            {
                if (sourceConnector != value)
                {
                    // The element of a replaced connector no longer reroutes this connection.
                    if (sourceConnector != null) sourceConnector.ParentElement.PropertyChanged -= ParentItem_PropertyChanged;
                    sourceConnector = value;
                    sourceConnector.ParentElement.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ParentItem_PropertyChanged);
                    NotifyPropertyChanged("SourceConnector");
                }
            }
        }

        public ConnectorViewModel SinkConnector
        {
            get { return sinkConnector; }
            set
            {
                if (sinkConnector != value)
                {
                    if (sinkConnector != null) sinkConnector.ParentElement.PropertyChanged -= ParentItem_PropertyChanged;
                    sinkConnector = value;
                    sinkConnector.ParentElement.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ParentItem_PropertyChanged);
                    NotifyPropertyChanged("SinkConnector");
                }
            }
        }

        public bool IsCompleted
        {
            get { return SourceConnector != null && SinkConnector != null; }
        }

        public List<Point> ConnectionPoints
        {
            get { return connectionPoints; }
            set
            {
                // An empty list is ignored, and the previous route and geometry stay.
                if (value.Count > 0)
                {
                    PathGeometry geometry = new PathGeometry();
                    PathFigure figure = new PathFigure();

                    // A copy is kept before value is trimmed below, so the caller's list loses its
                    // first point while ConnectionPoints keeps all of them.
                    connectionPoints = new List<Point>(value);

                    // The first point starts the figure and the rest form one stroked polyline;
                    // for example (0,0),(10,0),(10,20) gives start (0,0) and a polyline through
                    // (10,0) and (10,20).
                    figure.StartPoint = value[0];
                    value.RemoveAt(0);
                    figure.Segments.Add(new PolyLineSegment(value, true));
                    geometry.Figures.Add(figure);
                    // This plain geometry replaces any hops drawn by MarkIntersections until that
                    // method runs again.
                    ConnectionGeometry = geometry;

                    foreach (var probe in Diagram.Probes.Where(probe => probe.Connection == this))
                    {
                        probe.UpdatePosition();
                    }
                }
            }
        }

        public PathGeometry ConnectionGeometry
        {
            get { return connectionGeometry; }
            set
            {
                if (connectionGeometry != value)
                {
                    connectionGeometry = value;
                    NotifyPropertyChanged("ConnectionGeometry");
                }
            }
        }

        public double ConnectionThickness
        {
            get { return connectionThickness; }
            set
            {
                if (connectionThickness != value)
                {
                    connectionThickness = value;
                    NotifyPropertyChanged("ConnectionThickness");
                }
            }
        }

        public DiagramConnectionViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram) { }

        public DiagramConnectionViewModel(DiagramViewModel parentDiagram, ConnectorViewModel startConnector)
            : base(parentDiagram)
        {
            SourceConnector = startConnector;
            // Until a target is chosen, the route runs from the connector to its own position, so
            // the wire starts with no length.
            DrawToPoint(startConnector.ConnectorInfo.Position);
        }

        public DiagramConnectionViewModel(DiagramViewModel parentDiagram, ConnectorViewModel startConnector, ConnectorViewModel endConnector)
            : base(parentDiagram)
        {
            SourceConnector = startConnector;
            // ConnectToConnector may swap the ends, and it then routes the completed wire.
            ConnectToConnector(endConnector);
        }

        /// <summary>
        /// These static readers let loading code learn a connection's ends from its element; each
        /// expects its attribute to be present, and new Guid rejects a malformed value with a
        /// FormatException.
        /// </summary>
        public static Guid GetSourceId(XElement xelement)
        {
            return new Guid(xelement.Attribute(SourceIdAttributeName).Value);
        }

        public static Guid GetSinkId(XElement xelement)
        {
            return new Guid(xelement.Attribute(SinkIdAttributeName).Value);
        }

        public static string GetSourceConnectorName(XElement xelement)
        {
            return xelement.Attribute(SourceConnectorNameAttributeName).Value;
        }

        public static string GetSinkConnectorName(XElement xelement)
        {
            return xelement.Attribute(SinkConnectorNameAttributeName).Value;
        }

        public static IEnumerable<XElement> GetXElements(XElement parentXElement)
        {
            return parentXElement.Elements(ItemName);
        }

        /// <summary>
        /// Both connectors must be set; each connector's ToString is the name that GetConnector
        /// receives when the file is loaded.
        /// </summary>
        public override XElement ToXElement()
        {
            var itemElement = new XElement(ItemName);
            itemElement.SetAttributeValue(SourceIdAttributeName, SourceConnector.ParentElementId.ToString());
            itemElement.SetAttributeValue(SourceConnectorNameAttributeName, SourceConnector.ToString());
            itemElement.SetAttributeValue(SinkIdAttributeName, SinkConnector.ParentElementId.ToString());
            itemElement.SetAttributeValue(SinkConnectorNameAttributeName, SinkConnector.ToString());
            itemElement.SetAttributeValue(GeometrySpecAttributeName, ConvertConnectionPointsToString());
            return base.ToXElement(itemElement);
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attribute;

            attribute = xelement.Attribute(GeometrySpecAttributeName);
            if (attribute != null)
            {
                // The saved route is restored as written, not recomputed by PathFinder.
                UpdatePathGeometry(attribute.Value);
            }

            attribute = xelement.Attribute(SourceIdAttributeName);
            if (attribute != null)
            {
                // The element is looked up among the diagram's items first and then in the paste
                // list, so pasted connections can attach to pasted elements; if neither list has
                // it, or it is not a functional element, the source stays unset.
                var sourceElement = Diagram.GetItem(new Guid(attribute.Value)) as DiagramFunctionalElementViewModel ??
                                    Diagram.GetItemFromPasteList(new Guid(attribute.Value)) as DiagramFunctionalElementViewModel;

                if (sourceElement != null)
                {
                    attribute = xelement.Attribute(SourceConnectorNameAttributeName);
                    if (attribute != null)
                    {
                        SourceConnector = sourceElement.GetConnector(attribute.Value);
                    }
                }
            }

            attribute = xelement.Attribute(SinkIdAttributeName);
            if (attribute != null)
            {
                var sinkElement = Diagram.GetItem(new Guid(attribute.Value)) as DiagramFunctionalElementViewModel ??
                                  Diagram.GetItemFromPasteList(new Guid(attribute.Value)) as DiagramFunctionalElementViewModel;

                if (sinkElement != null)
                {
                    attribute = xelement.Attribute(SinkConnectorNameAttributeName);
                    if (attribute != null)
                    {
                        SinkConnector = sinkElement.GetConnector(attribute.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Restores identity, z-order and route but leaves both connectors unset, so IsCompleted
        /// stays false.
        /// </summary>
        public void FromXElementIncomplete(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attribute;

            attribute = xelement.Attribute(GeometrySpecAttributeName);
            if (attribute != null)
            {
                UpdatePathGeometry(attribute.Value);
            }
        }

        /// <summary>
        /// Compares by reference; a null argument gives false, because each side also requires its
        /// connector to be set.
        /// </summary>
        public bool IsConnectedTo(ConnectorViewModel connector)
        {
            return (SourceConnector != null && SourceConnector == connector) || (SinkConnector != null && SinkConnector == connector);
        }

        public bool IsConnectedTo(DiagramFunctionalElementViewModel element)
        {
            return IsConnectedToInput(element) || IsConnectedToOutput(element);
        }

        /// <summary>
        /// An element's input is where a connection's sink end lands, and its output is where a
        /// source end starts.
        /// </summary>
        public bool IsConnectedToInput(DiagramFunctionalElementViewModel element)
        {
            return SinkConnector != null && SinkConnector.ParentElementId == element.Id;
        }

        public bool IsConnectedToOutput(DiagramFunctionalElementViewModel element)
        {
            return SourceConnector != null && SourceConnector.ParentElementId == element.Id;
        }

        /// <summary>
        /// Both connectors must be set; the new points replace the route and drop any hops until
        /// MarkIntersections runs.
        /// </summary>
        public void Update()
        {
            ConnectionPoints = PathFinder.GetConnectionLine(SourceConnector.ConnectorInfo, SinkConnector.ConnectorInfo, true);
        }

        public void DrawToPoint(Point endPoint)
        {
            // The free end is routed as if it entered a left-facing connector.
            ConnectionPoints = PathFinder.GetConnectionLine(SourceConnector.ConnectorInfo, endPoint, ConnectorViewModel.ConnectorOrientation.Left);
        }

        public void ConnectToConnector(ConnectorViewModel endConnector)
        {
            // A wire begun at an input is reversed: that input becomes the sink and the chosen
            // connector becomes the source. Otherwise the chosen connector is the sink.
            if (SourceConnector.Type == ConnectorViewModel.ConnectorType.Input)
            {
                SinkConnector = SourceConnector;
                SourceConnector = endConnector;
            }
            else
            {
                SinkConnector = endConnector;
            }

            Update();
        }

        /// <summary>
        /// Rebuilds the geometry from ConnectionPoints by walking each segment of this route and
        /// emitting its hop or dot marks followed by a line to the segment's end.
        /// </summary>
        public void MarkIntersections()
        {
            bool first = true;

            PathGeometry geometry = new PathGeometry();
            PathFigure figure = new PathFigure();

            SegmentEnumerator currentConnSegmentEnumarator = GetSegmentEnumerator();
            currentConnSegmentEnumarator.Reset();
            while (currentConnSegmentEnumarator.MoveNext())
            {
                if (first)
                {
                    // The figure starts at the first route point, and later segments continue from
                    // where the previous one ended.
                    figure.StartPoint = currentConnSegmentEnumarator.Current.StartPoint;
                    first = false;
                }

                // The marks of the crossings are gathered first and drawn in their order along the
                // segment, whatever the order of the crossed connections.
                var crossings = new List<(double Distance, List<PathSegment> Segments)>();
                foreach (DiagramConnectionViewModel item in Diagram.Connections)
                {
                    if (item != this)
                    {
                        SegmentEnumerator connSegmentEnumarator = item.GetSegmentEnumerator();
                        connSegmentEnumarator.Reset();
                        while (connSegmentEnumarator.MoveNext())
                        {
                            // Only a horizontal segment of this route against a vertical segment
                            // of another connection is marked, so each such crossing is drawn on
                            // the wire that carries the horizontal segment.
                            if (currentConnSegmentEnumarator.Current.IsHorizontal)
                            {
                                if (connSegmentEnumarator.Current.IsVertical)
                                {
                                    Point? intersection = currentConnSegmentEnumarator.Current.FindIntersectionPoint(connSegmentEnumarator.Current);

                                    if (intersection != null)
                                    {
                                        Point point0 = (Point)intersection, point1 = (Point)intersection;
                                        var hop = new List<PathSegment>();
                                        // Each crossing is ordered by its distance from the
                                        // segment start; for example, a segment from (20,10) to
                                        // (0,10) crossed at x=8 gets distance 12.
                                        crossings.Add((Math.Abs(point0.X - currentConnSegmentEnumarator.Current.StartPoint.X), hop));

                                        // Connections that share a connector are joined, so their
                                        // crossing gets a dot instead of a hop.
                                        if (SourceConnector == item.SourceConnector || SourceConnector == item.SinkConnector || 
                                            SinkConnector == item.SinkConnector || SinkConnector == item.SourceConnector)
                                        {
                                            SweepDirection sweep;
                                            // The offsets follow the direction of travel, so
                                            // point0 comes before the crossing and point1 after
                                            // it; the sweep flips with the direction, so the marks
                                            // bulge to the same side either way.
                                            if (currentConnSegmentEnumarator.Current.StartPoint.X > currentConnSegmentEnumarator.Current.EndPoint.X)
                                            {
                                                point0.Offset(intersectionDotSize, 0);
                                                point1.Offset(-intersectionDotSize, 0);
                                                sweep = SweepDirection.Counterclockwise;
                                            }
                                            else
                                            {
                                                point0.Offset(-intersectionDotSize, 0);
                                                point1.Offset(intersectionDotSize, 0);
                                                sweep = SweepDirection.Clockwise;
                                            }

                                            // The two half-circle arcs go out to point1 and back
                                            // to point0, drawing a full circle around the
                                            // crossing; for example, a rightward segment crossed
                                            // at (8,10) runs to (6.5,10) and circles through
                                            // (9.5,10). The pen is left at point0.
                                            hop.Add(new LineSegment(point0, true));

                                            // draw an intersection dot with two arcs
                                            hop.Add(new ArcSegment(point1, new Size(intersectionDotSize, intersectionDotSize), 180, true, sweep, true));

                                            hop.Add(new ArcSegment(point0, new Size(intersectionDotSize, intersectionDotSize), 180, true, sweep, true));

                                        }
                                        else
                                        {
                                            //skew the line at the intersection point
                                            SweepDirection sweep;
                                            if (currentConnSegmentEnumarator.Current.StartPoint.X > currentConnSegmentEnumarator.Current.EndPoint.X)
                                            {
                                                // For example, a rightward segment crossed at (8,10)
                                                // runs to (5,10) and hops over the other wire on a
                                                // half-circle of radius 3 to (11,10).
                                                point0.Offset(skewArcSize, 0);
                                                point1.Offset(-skewArcSize, 0);
                                                sweep = SweepDirection.Counterclockwise;
                                            }
                                            else
                                            {
                                                point0.Offset(-skewArcSize, 0);
                                                point1.Offset(skewArcSize, 0);
                                                sweep = SweepDirection.Clockwise;
                                            }

                                            hop.Add(new LineSegment(point0, true));
                                            hop.Add(new ArcSegment(point1, new Size(skewArcSize, skewArcSize), 180, false, sweep, true));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Marks are emitted nearest first, so the figure moves along the segment without
                // doubling back; OrderBy keeps crossings at equal distances in the order they were
                // gathered.
                foreach (var crossing in crossings.OrderBy(crossing => crossing.Distance))
                {
                    crossing.Segments.ForEach(figure.Segments.Add);
                }

                // Each segment closes with a line to its end point, whether or not it was crossed.
                figure.Segments.Add(new LineSegment(currentConnSegmentEnumarator.Current.EndPoint, true));
            }

            geometry.Figures.Add(figure);
            ConnectionGeometry = geometry;
        }

        /// <summary>
        /// Returns the X of the vertical segment nearest to position.X, or -1 if the route has
        /// none, and needs at least one point. Segments that touch the ends count here; for example
        /// (0,0),(10,0),(10,20),(30,20),(30,40) with position.X 12 gives 10.
        /// </summary>
        public double FindVerticalSegmentAbscissa(Point position)
        {
            double abscissa = -1;
            double mindist = Double.MaxValue;
            Point prevpoint = ConnectionPoints[0];
            for (int i = 1; i < ConnectionPoints.Count; i++)
            {
                Point p = ConnectionPoints[i];
                // check if the segment is vertical
                if (Math.Abs(p.X - prevpoint.X) <= verticalityTolerance)
                {
                    // update search results
                    double dist = Math.Abs(position.X - p.X);
                    if (dist < mindist)
                    {
                        mindist = dist;
                        abscissa = p.X;
                    }
                }
                prevpoint = p;
            }

            return abscissa;
        }

        /// <summary>
        /// Every inner point whose X is within tolerance of x takes p.X, so the vertical segment
        /// shifts sideways while its neighbours stretch and the end points stay. For example
        /// (0,0),(10,0),(10,20),(30,20) with x=10 and p.X=15 becomes (0,0),(15,0),(15,20),(30,20).
        /// </summary>
        public void MoveVerticalSegmentToPoint(double x, Point p)
        {
            var pointsList = new List<Point>();
            // don't touch the first point
            pointsList.Add(ConnectionPoints[0]);
    
            for (int i = 1; i < ConnectionPoints.Count - 1; i++)
            {
                Point point = ConnectionPoints[i];
                
                if (Math.Abs(point.X - x) <= verticalityTolerance)
                {
                    point.X = p.X;
                }
                
                pointsList.Add(point);
            }

            pointsList.Add(ConnectionPoints[ConnectionPoints.Count - 1]);
            ConnectionPoints = pointsList;
			// Hops on other wires depend on this route, so crossings are redrawn for the whole
			// diagram before it is marked as changed.
			Diagram.MarkIntersectionsOfConnections();
            Diagram.HasUnsavedChanges = true;
        }


        /// <summary>
        /// Returns the Y of the horizontal segment nearest to position.Y, or -1 if the route has
        /// none. Only segments of some length between inner points count: moving one that ends at
        /// a connector, or a point where the route runs straight on, would slant the route.
        /// </summary>
        public double FindHorizontalSegmentOrdinate(Point position)
        {
            double ordinate = -1;
            double mindist = Double.MaxValue;
            Point prevpoint = ConnectionPoints[1];
            // For example, with (0,0),(10,0),(10,20),(30,20),(30,40) only the pairs from (10,0) up
            // to (30,20) are checked, and (10,20)-(30,20) gives 20.
            for (int i = 2; i < ConnectionPoints.Count - 1; i++)
            {
                Point p = ConnectionPoints[i];
                // check if the segment is horizontal
                if (Math.Abs(p.Y - prevpoint.Y) <= horizontalityTolerance && Math.Abs(p.X - prevpoint.X) > verticalityTolerance)
                {
                    // update search results
                    double dist = Math.Abs(position.Y - p.Y);
                    if (dist < mindist)
                    {
                        mindist = dist;
                        ordinate = p.Y;
                    }
                }
                prevpoint = p;
            }

            return ordinate;
        }

        /// <summary>
        /// Works like MoveVerticalSegmentToPoint but on Y: inner points within tolerance of y take
        /// p.Y, the ends stay, and the diagram's crossings are redrawn.
        /// </summary>
        public void MoveHorizontalSegmentToPoint(double y, Point p)
        {
            var pointsList = new List<Point>();
            pointsList.Add(ConnectionPoints[0]);

            for (int i = 1; i < ConnectionPoints.Count - 1; i++)
            {
                Point point = ConnectionPoints[i];
                
                if (Math.Abs(point.Y - y) <= horizontalityTolerance)
                {
                     point.Y = p.Y;
                   
                }
                pointsList.Add(point);
            }
            
            pointsList.Add(ConnectionPoints[ConnectionPoints.Count - 1]);
            ConnectionPoints = pointsList;
            Diagram.MarkIntersectionsOfConnections();
            Diagram.HasUnsavedChanges = true;
        }

        /// <summary>
        /// Reroutes from scratch when either end's element changes Left, Top or Height, which
        /// replaces any dragged segment positions; other property names are ignored.
        /// </summary>
        void ParentItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Left" ||
                e.PropertyName == "Top" ||
                e.PropertyName == "Height")
            {
                if (SourceConnector != null && SinkConnector != null)
                {
                    ConnectionPoints = PathFinder.GetConnectionLine(SourceConnector.ConnectorInfo, SinkConnector.ConnectorInfo, true);
                }
            }
        }

        private SegmentEnumerator GetSegmentEnumerator()
        {
            // The enumerator reads the list held at this moment, and callers must call Reset
            // before the first MoveNext, because Reset loads the first point.
            return new SegmentEnumerator(ConnectionPoints);
        }

        private void UpdatePathGeometry(string geometrySpec)
        {
            // Expects the form written by ConvertConnectionPointsToString, with points as x,y
            // separated by spaces; "0,0 10,0 " gives two points and the trailing space is dropped.
            // An empty string gives no points, so the route is unchanged.
            string[] points = geometrySpec.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            var connectionPoints = new List<Point>();
            foreach (string point in points)
            {
                connectionPoints.Add(Point.Parse(point));
            }

            ConnectionPoints = connectionPoints;
        }

        private string ConvertConnectionPointsToString()
        {
            var pointsString = new StringBuilder();
            foreach (Point point in ConnectionPoints)
            {
                // With the invariant culture the decimal separator is a dot and coordinates are
                // split by a comma, so the saved text does not vary with the locale.
                pointsString.Append(point.ToString(System.Globalization.CultureInfo.InvariantCulture));
                pointsString.Append(' ');
            }

            return pointsString.ToString();
        }

        private void ShowAttributeError(string attr)
        {
            System.Windows.MessageBox.Show(String.Format("Элемент Connection (Id = {0}): Некорректный атрибут - {1}", Id.ToString(), attr));
        }

        /// <summary>
        /// One step of a route between two consecutive points; the tests compare exactly, so a
        /// zero-length step counts as both vertical and horizontal.
        /// </summary>
        private sealed class Segment
        {
            public Point StartPoint;
            public Point EndPoint;

            public Segment(Point startPoint, Point endPoint)
            {
                StartPoint = startPoint;
                EndPoint = endPoint;
            }

            public bool IsVertical
            {
                get { return StartPoint.X == EndPoint.X; }
            }

            public bool IsHorizontal
            {
                get { return StartPoint.Y == EndPoint.Y; }
            }

            /// <summary>
            /// Only a horizontal and vertical pair can meet here; parallel or slanted segments give
            /// null even when they overlap.
            /// </summary>
            public Point? FindIntersectionPoint(Segment segment)
            {
                Point? point = null;

                if (IsHorizontal && segment.IsVertical)
                {
                    point = FindIntersectionPoint(this, segment);
                }
                else if (IsVertical && segment.IsHorizontal)
                {
                    point = FindIntersectionPoint(segment, this);
                }

                return point;
            }

            public static Point? FindIntersectionPoint(Segment horizontalSegment, Segment verticalSegment)
            {
                Point? point = null;

                // The bounds are inclusive, so touching at an end counts; for example,
                // (0,10)-(20,10) and (8,0)-(8,30) meet at (8,10).
                if (Math.Min(horizontalSegment.StartPoint.X, horizontalSegment.EndPoint.X) <= verticalSegment.StartPoint.X && Math.Max(horizontalSegment.StartPoint.X, horizontalSegment.EndPoint.X) >= verticalSegment.StartPoint.X
                    && Math.Min(verticalSegment.StartPoint.Y, verticalSegment.EndPoint.Y) <= horizontalSegment.StartPoint.Y && Math.Max(verticalSegment.StartPoint.Y, verticalSegment.EndPoint.Y) >= horizontalSegment.StartPoint.Y)
                {
                    point = new Point(verticalSegment.StartPoint.X, horizontalSegment.StartPoint.Y);
                }

                return point;
            }
        }

        /// <summary>
        /// Turns a point sequence into consecutive segments: n points give n-1 segments, and fewer
        /// than two points give none.
        /// </summary>
        private sealed class SegmentEnumerator
        {
            public Segment Current
            {
                get;
                private set;
            }

            private readonly IEnumerator<Point> enumerator;
            private Point previousPoint;

            public SegmentEnumerator(IEnumerable<Point> points)
            {
                enumerator = points.GetEnumerator();
            }

            public void Reset()
            {
                enumerator.Reset();
                if (enumerator.MoveNext())
                {
                    previousPoint = enumerator.Current;
                }
            }

            public bool MoveNext()
            {
                bool result = false;

                if (enumerator.MoveNext())
                {
                    Current = new Segment(previousPoint, enumerator.Current);
                    previousPoint = enumerator.Current;
                    result = true;
                }

                return result;
            }
        }
    }
}
