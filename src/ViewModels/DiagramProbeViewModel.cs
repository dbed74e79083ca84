/*
 * Abstract base for probes placed on diagram connections and bound to a channel of a measuring
 * instrument. A probe holds its connection, takes its data type from that connection's source
 * connector, and saves the connection id, channel index and position as XML attributes beside its
 * attributes. Loading finds the connection by id in the diagram or the paste list and re-attaches
 * the probe to the saved channel. The Attach and Detach methods keep the connection and the
 * instrument channel in step.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    abstract class DiagramProbeViewModel : DiagramEntityViewModel
    {
        const string PositionAttributeName = "Position";

        /// <summary>
        /// Supplied by each subclass; every channel lookup, attach and detach here goes through it.
        /// </summary>
        protected abstract MeasuringInstrument Instrument { get; }

        public DiagramConnectionViewModel Connection;
        /// <summary>
        /// Only FromXElement assigns it in the code shown here.
        /// </summary>
        public double Position { get; private set; }
        public abstract void UpdatePosition();

        const string ConnectionIdAttributeName = "ConnectionID";
        const string ChannelIndexAttributeName = "ChannelIndex";

        public FunctionalElement.DataType DataType
        {
            get
            {
                // Unknown while no connection is attached.
                if (Connection != null)
                    return Connection.SourceConnector.DataType;

                return FunctionalElement.DataType.Unknown;
            }
        }

        public DiagramProbeViewModel(DiagramViewModel parentDiagram)
             : base(parentDiagram)
        {
        }

        protected override XElement ToXElement(XElement xelement)
        {
            Attributes.ToXElement(xelement);

            // A probe without a connection saves Guid.Empty, and one without a channel saves -1.
            Guid connectionId = this.Connection == null ? Guid.Empty : this.Connection.Id;
            
            MeasuringInstrument.Channel chan = Instrument.FindAttachedChannel(this);
            Int32 channelIndex = chan == null ? -1 : chan.Index;

            xelement.SetAttributeValue(ConnectionIdAttributeName, connectionId.ToString());
            xelement.SetAttributeValue(ChannelIndexAttributeName, channelIndex.ToString());
            // Written with the current culture and read back with either decimal separator, so files
            // move between cultures.
            xelement.SetAttributeValue(PositionAttributeName, Position.ToString());
            
            return base.ToXElement(xelement);
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attrConnectionId = xelement.Attribute(ConnectionIdAttributeName);
            if (attrConnectionId != null)
            {
                // The diagram is searched first, then the paste list. If neither holds the id,
                // Connection stays null. new Guid throws FormatException on text that is not a
                // GUID.
                this.Connection = Diagram.GetItem(new Guid(attrConnectionId.Value)) as DiagramConnectionViewModel;
                if (this.Connection == null)
                    this.Connection = Diagram.GetItemFromPasteList(new Guid(attrConnectionId.Value)) as DiagramConnectionViewModel;
            }

            XAttribute attrChannelIndex = xelement.Attribute(ChannelIndexAttributeName);
            Int32 channelIndex;
            // Attaches only when the index parses; a saved -1 also parses and is passed to Attach.
            if (attrChannelIndex != null && Int32.TryParse(attrChannelIndex.Value, out channelIndex) )
                Instrument.Attach(this, channelIndex);

            XAttribute attrPosition = xelement.Attribute(PositionAttributeName);
            if (attrPosition != null)
            {
                Double position;
                // Text that does not parse leaves Position as it was.
                if (Double.TryParse(Utils.ReplaceNumberDecimalSeparator(attrPosition.Value, CultureInfo.CurrentCulture), out position))
                    Position = position;
            }
        }

        /// <summary>
        /// Attaches to a chosen channel, as loading does, without renaming the probe.
        /// </summary>
        public void Attach(DiagramConnectionViewModel connection, Int32 channelIndex)
        {
            Connection = connection;
            Instrument.Attach(this, channelIndex);
            UpdatePosition();
        }

        /// <summary>
        /// The instrument picks the channel, and the probe is renamed after it: channel 2 gives
        /// "Щуп 2".
        /// </summary>
        public void Attach(DiagramConnectionViewModel connection)
        {
            Connection = connection;
            MeasuringInstrument.Channel chan = Instrument.Attach(this);
            ((ProbeAttributesViewModel)Attributes).Name = String.Format("Щуп {0}", chan.Index);
            UpdatePosition();
        }

        public void Detach()
        {
            // Releases the channel before clearing Connection; Position is left unchanged.
            Instrument.Detach(this);
            Connection = null;
        }

        // Every kind of probe shares the attributes of ProbeAttributesViewModel.
        protected override string MakeFullTypeName(string typeName) => typeof(ProbeAttributesViewModel).FullName;
    }
}
