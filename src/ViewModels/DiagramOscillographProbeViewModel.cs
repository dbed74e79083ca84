/*
 * Probe tied to the project's oscillograph, 70 by 15 in size, that saves under its own element
 * name. It takes the instrument from the device's project and places itself at the first point of
 * the connection it is attached to.
 */
using System.Xml.Linq;

using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    class DiagramOscillographProbeViewModel : DiagramProbeViewModel
    {
        public const string ItemName = "OscillographProbe";

        protected override MeasuringInstrument Instrument { get { return Diagram.Device.Project.Oscillograph; } }

        public DiagramOscillographProbeViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            Width = 70;
            Height = 15;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);           
        }

        public override void UpdatePosition()
        {
            // A probe with no connection keeps its last Left and Top.
            if (Connection == null)
                return;

            Left = Connection.ConnectionPoints[0].X;
            Top = Connection.ConnectionPoints[0].Y;
        }
    }
}
