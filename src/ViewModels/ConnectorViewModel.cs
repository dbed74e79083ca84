/*
 * A view model for one connector on a diagram element. It holds the connector's kind, side, data
 * type and index, and raises change notifications for its bindable properties. It works out its
 * on-canvas position from its parent element's bounds. Names are built and parsed as a type word
 * followed by the index through ConnectorTypeToNameConverter, so ToString and TryParse depend on
 * that converter's mapping in both directions. ParentElement must be set before ConnectorInfo,
 * ParentElementId or hiding the connector are used, because all of them dereference it without a
 * null check.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using Tumbleweed.Converters;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Type of the connector
    /// </summary>
    internal class ConnectorViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters below call this
        /// with no argument.
        /// </summary>
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // The null-conditional call means nothing is raised when no listener has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// TryParse uses this to find the first digit, which marks where the index part of a
        /// connector name begins.
        /// </summary>
        private static readonly char[] decimalDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        /// <summary>
        /// Connector type
        /// </summary>
        public enum ConnectorType
        {
            Unknown,
            Input,
            Output
        }

        /// <summary>
        /// Kind of orientation
        /// </summary>
        public enum ConnectorOrientation
        {
            None,
            Left,
            Top,
            Right,
            Bottom
        }

        /// <summary>
        /// Kind of connector
        /// </summary>
        public ConnectorType Type { get; set; }

        /// <summary>
        /// Kind of orientation
        /// </summary>
        private ConnectorOrientation orientation;
        /// <summary>
        /// Like the other notifying setters here, this raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public ConnectorOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                if (orientation != value)
                {
                    orientation = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Kind of a data
        /// </summary>
        public FunctionalElement.DataType InitialDataType { get; set; }

        /// <summary>
        /// DataType may change later, while InitialDataType keeps the value passed to the
        /// constructor; both start out equal.
        /// </summary>
        private FunctionalElement.DataType dataType;
        public FunctionalElement.DataType DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                if (dataType != value)
                {
                    dataType = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Index of the connector on a same side
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Connector information (like location)
        /// </summary>
        private string state = string.Empty;
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                if (state != value)
                {
                    state = value;
                    NotifyPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Connector information (like location)
        /// </summary>
        public ConnectorInfo ConnectorInfo
        {
            // A new ConnectorInfo is built on every read, so callers get a snapshot of the
            // parent's current bounds rather than a live object.
            get
            {
                // These zero defaults stay in place for ConnectorOrientation.None, which yields
                // Position (0,0) whatever the parent's location.
                double left = 0;
                double top = 0;

                // Only Input selects the input offset; Output and Unknown both use the output
                // offset.
                double fixOffset = (Type == ConnectorType.Input ? ParentElement.InputConnectorOffset : ParentElement.OutputConnectorOffset);

                switch (Orientation)
                {
                    case ConnectorOrientation.Left:
                        left = ParentElement.Left;
                        // Side connectors are stacked 25 units apart by Index, e.g. parent Top
                        // 100, offset 10, Index 2 gives top = 100 + 10 + 50 = 160.
                        top = ParentElement.Top + fixOffset + Index * 25d;
                        break;
                    case ConnectorOrientation.Right:
                        // A right-side connector sits on the parent's right edge, at Left plus
                        // Width.
                        left = ParentElement.Left + ParentElement.Width;
                        top = ParentElement.Top + fixOffset + Index * 25d;
                        break;
                    case ConnectorOrientation.Bottom:
                        // Top and bottom connectors are centred horizontally on the parent and
                        // ignore both Index and the offset, so several connectors on those sides
                        // share one point.
                        left = ParentElement.Left + ParentElement.Width / 2;
                        top = ParentElement.Top + ParentElement.Height;
                        break;
                    case ConnectorOrientation.Top:
                        left = ParentElement.Left + ParentElement.Width / 2;
                        top = ParentElement.Top;
                        break;
                }

                return new ConnectorInfo()
                {
                    DiagramItemLeft = ParentElement.Left,
                    DiagramItemTop = ParentElement.Top,
                    DiagramItemSize = new Size(ParentElement.Width, ParentElement.Height),
                    Position = new Point(left, top),
                    Orientation = this.Orientation
                };
            }
        }

        /// <summary>
        /// Parent element Id (in Tumbleweed Data Model)
        /// </summary>
        public Guid ParentElementId
        {
            get
            {
                // This throws if ParentElement has not been set.
                return this.ParentElement.Id;
            }
        }

        /// <summary>
        /// Parent element
        /// </summary>
        private DiagramFunctionalElementViewModel parentElement;
        public DiagramFunctionalElementViewModel ParentElement
        {
            get
            {
                return parentElement;
            }
            set
            {
                if (parentElement != value)
                {
                    parentElement = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Connector length (visualisation of a connector, in pixels)
        /// </summary>
        private double connectorLength = 12;
        /// <summary>
        /// This defaults to 12; ConnectorThickness defaults to 2 and the connector area to 25 by
        /// 25.
        /// </summary>
        public double ConnectorLength
        {
            get
            {
                return connectorLength;
            }
            set
            {
                if (connectorLength != value)
                {
                    connectorLength = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Connector thickness (visualisation of a connector, in pixels)
        /// </summary>
        private double connectorThickness = 2;
        public double ConnectorThickness
        {
            get
            {
                return connectorThickness;
            }
            set
            {
                if (connectorThickness != value)
                {
                    connectorThickness = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Mark a connector as a visible one
        /// </summary>
        private bool isVisible = true;
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    // Connections are removed only when the connector is hidden. Making it visible
                    // again does not restore them.
                    if (!value)
                    {
                        // This needs both ParentElement and its Diagram to be non-null. It runs
                        // before the notification, so listeners see the connections already gone.
                        ParentElement.Diagram.RemoveConnectorConnections(this);
                    }

                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Connector area width (visualisation of a connector, in pixels)
        /// </summary>
        private double connectorAreaWidth = 25;
        public double ConnectorAreaWidth
        {
            get
            {
                return connectorAreaWidth;
            }
            set
            {
                if (connectorAreaWidth != value)
                {
                    connectorAreaWidth = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Connector area height (visualisation of a connector, in pixels)
        /// </summary>
        private double connectorAreaHeight = 25;
        public double ConnectorAreaHeight
        {
            get
            {
                return connectorAreaHeight;
            }
            set
            {
                if (connectorAreaHeight != value)
                {
                    connectorAreaHeight = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Convert to a connector name
        /// </summary>
        /// <returns>Connector name</returns>
        public override string ToString()
        {
            // The converter is called with null target type, parameter and culture, and its result
            // is cast straight to string.
            string name = (string)ConnectorTypeToNameConverter.Instance
                .Convert(this.Type, null, null, null);

            // The type name and index are joined with no separator, which is why TryParse splits
            // the name at the first digit.
            return string.Format("{0}{1}", name, this.Index);
        }

        /// <summary>
        /// Parse the connector name
        /// </summary>
        /// <param name="connectorName"> Connector name </param>
        /// <param name="type"> Connector type </param>
        /// <param name="index"> Connector index </param>
        /// <returns> True if the name was parsed </returns>
        public static bool TryParse(string connectorName,
            out ConnectorType type, out int index)
        {
            bool isSuccess = false;

            // A null connectorName throws here rather than returning false.
            var digitIdx = connectorName.IndexOfAny(decimalDigits);
            // Both out values are set to failure values first, so they are defined on every return
            // path.
            index = -1;
            type = ConnectorType.Unknown;

            // digitIdx > 0 requires a non-empty prefix before the digits, so names with no digit
            // (-1) or starting with a digit fail. The remainder must parse whole as an int, so a
            // name like "a1b" or an overflowing index fails.
            if (digitIdx > 0
                && int.TryParse(connectorName.Substring(digitIdx), out index))
            {
                // The prefix is lower-cased before the reverse lookup, so matching does not depend
                // on the case of the input.
                var typeName = connectorName.Substring(0, digitIdx).ToLowerInvariant();

                // The cast assumes ConvertBack returns a boxed ConnectorType; an unrecognised name
                // must come back as Unknown to be rejected below.
                type = (ConnectorType)
                    ConnectorTypeToNameConverter.Instance
                    .ConvertBack(typeName, null, null, null);
                // Success needs both a known type and a non-negative index; otherwise the out
                // values keep whatever was parsed, but false is returned.
                if (type != ConnectorType.Unknown
                    && index >= 0)
                {
                    isSuccess = true;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Initialize the instance
        /// </summary>
        /// <param name="parentElement"> Parent functional element </param>
        /// <param name="connectorType"> Connector type </param>
        /// <param name="orientation"> Connector orientation </param>
        /// <param name="dataType"> Data type </param>
        /// <param name="connectorIndex"> Connector index </param>
        public ConnectorViewModel(DiagramFunctionalElementViewModel parentElement, 
            ConnectorType connectorType,
            ConnectorOrientation orientation,
            FunctionalElement.DataType dataType,
            int connectorIndex)
        {
            // The setters raise notifications here, but no handler can be attached yet, so nothing
            // is observed.
            this.Type = connectorType;
            this.Orientation = orientation;
            this.InitialDataType = dataType;
            this.DataType = dataType;
            this.Index = connectorIndex;
            // ParentElement is assigned last; the connector cannot report a position or id until
            // it is set.
            this.ParentElement = parentElement;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source">View Model object</param>
        public ConnectorViewModel(ConnectorViewModel source)
        {
            // A null source leaves a connector with Unknown type, None orientation, index 0, no
            // parent and an empty state.
            if (source != null)
            {
                this.Type = source.Type;
                this.Orientation = source.Orientation;
                this.InitialDataType = source.InitialDataType;
                this.DataType = source.DataType;
                this.Index = source.Index;
                // The parent reference is shared, not cloned, so the copy reports the same
                // ConnectorInfo position as the source.
                this.ParentElement = source.ParentElement;
                // The field is written directly, with no notification. The visual sizes and
                // IsVisible are not copied and keep their field defaults.
                this.state = source.state;
            }
        }
    }
}
