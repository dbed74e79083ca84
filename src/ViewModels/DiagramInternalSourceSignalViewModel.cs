/*
 * Represents the reading end of an internal link. Its only output takes its data type from the
 * input of the associated internal sink. The sink's SetStateOfInput pushes state onto that output,
 * so this element reads nothing from device state or bytecode and returns every offset unchanged.
 */
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed internal class DiagramInternalSourceSignalViewModel : DiagramSourceSignalViewModel
    {
        public const string ItemName = "InternalSourceSignal";

        public DiagramInternalSourceSignalViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // A null Attributes casts to null, and ?. then gives null, so an unbound source
            // reports Unknown. A non-null Attributes of another type throws InvalidCastException.
            var associatedOutput = ((InternalSourceSignal)Attributes)?.AssociatedOutput;
            if (associatedOutput != null)
            {
                var vm = (DiagramInternalSinkSignalViewModel)associatedOutput.DiagramEntity;
                // The source's output carries the type of the sink's input.
                return vm.GetConnectorDataType(ConnectorViewModel.ConnectorType.Input, index);
            }
            return FunctionalElement.DataType.Unknown;
        }

        public override XElement ToXElement()
        {
            var xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        /// <summary>
        /// Consumes no bytes of the device state stream; its state arrives from the associated
        /// sink.
        /// </summary>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Always returns the lowercase literal "false", since no value of its own exists in
            // bytecode.
            return "false";
        }
    }
}
