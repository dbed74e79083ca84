/*
 * Represents a named internal link on a diagram. It has one input of any data type and no runtime
 * behaviour of its own. Whenever its input's state is set, it copies that state and data type onto
 * the output of every associated internal source. In simulation and in device state it consumes no
 * bytes and reports false.
 */
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed internal class DiagramInternalSinkSignalViewModel : DiagramSinkSignalViewModel
    {
        public const string ItemName = "InternalSinkSignal";

        public DiagramInternalSinkSignalViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // The type comes from the connector itself. An index with no connector gives Unknown
            // instead of throwing.
            var connector = GetConnector(type, index);
            if (connector != null)
                return connector.DataType;
            return FunctionalElement.DataType.Unknown;
        }

        public override XElement ToXElement()
        {
            var xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override void SetStateOfInput(ConnectorViewModel input, ConnectorViewModel connectedOutput)
        {
            // The base call runs first; the loop below then reads input.State and input.DataType.
            base.SetStateOfInput(input, connectedOutput);
            // Attributes must be an InternalSinkSignal, and each associated input's entity must be
            // a DiagramInternalSourceSignalViewModel; otherwise the casts throw
            // InvalidCastException. A sink with no associated inputs only updates itself.
            foreach (var signal in ((InternalSinkSignal)Attributes).AssociatedInputs)
            {
                var vm = (DiagramInternalSourceSignalViewModel)signal.DiagramEntity;
                vm.SetStateOfOutput(vm.Outputs[0], input.State);
                vm.Outputs[0].DataType = input.DataType;
            }
        }

        /// <summary>
        /// Consumes no bytecode, so the next element's record starts at the same offset.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "false";
        }
    }
}
