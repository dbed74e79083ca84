/*
 * Source signal block whose connectors are all Boolean. It saves under its own element name and
 * consumes neither state bytes nor bytecode. Its shown value is always "false".
 */
using System;
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramSubsystemSourceSignalViewModel : DiagramSourceSignalViewModel
    {
        const string ItemName = "SubsystemSourceSignal";

        public DiagramSubsystemSourceSignalViewModel(DiagramViewModel parentDiagram)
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

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // Returned unchanged, so no state bytes are consumed and the next element reads from
            // here.
            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // No bytecode is consumed; the next element starts at the same offset.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "false";
        }
    }
}
