using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Base for the NO and NC switches: signal and condition inputs and one output, all Boolean.
    /// The record (Switch.ToBytecode) holds the two arguments and then the output byte.
    /// </summary>
    internal abstract class DiagramSwitchViewModel : DiagramFunctionalElementViewModel
    {
        public DiagramSwitchViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            Width = 125;

            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Boolean;
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += FunctionalElement.StatesOfReferences.SizeOf();   // Skip input states

            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            offset += 1 + FunctionalElement.StatesOfReferences.SizeOf();   // Skip SWC and input states

            return bytecode.ToBoolean(ref offset).ToString();
        }
    }
}
