/*
 * Sink signal block whose connectors are all Boolean. It saves under its own element name,
 * consumes no bytecode in simulation and always shows "false".
 */
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using System;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramSubsystemSinkSignalViewModel : DiagramSinkSignalViewModel
    {
        const string ItemName = "SubsystemSinkSignal";

        public DiagramSubsystemSinkSignalViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Boolean;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Returning the offset unchanged means the next element is read from the same
            // position.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "false";
        }
    }
}
