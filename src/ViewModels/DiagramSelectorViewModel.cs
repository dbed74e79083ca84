using System.Threading;
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Selector: passes the first input while the condition is false and the second one while it
    /// is true. The record (Selector.ToBytecode) holds the arguments in the order first input,
    /// second input, condition, then the output data type and the result.
    /// </summary>
    internal sealed class DiagramSelectorViewModel : DiagramFunctionalElementViewModel
    {
        private const string ItemName = "Selector";

        // Input connector index of the condition
        public const int ConditionInputIndex = 1;

        public DiagramSelectorViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            Width = 100;
            NumberOfInputs = 3;
            NumberOfOutputs = 1;
            MaxNumberOfInputs = 3;
            MinNumberOfInputs = 3;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return type == ConnectorViewModel.ConnectorType.Input && index == ConditionInputIndex ?
                FunctionalElement.DataType.Boolean :
                FunctionalElement.DataType.Real;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += 18;   // Skip input states
            offset = SetDataTypeOfOutput(Outputs[0], bytes, offset);

            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            float first = float.Parse(GetInputValue(bytecode, ref offset));
            float second = float.Parse(GetInputValue(bytecode, ref offset));
            bool condition = bool.Parse(GetInputValue(bytecode, ref offset));

            bytecode.FromByte(1, ref offset);   // Float
            bytecode.FromFloat(condition ? second : first, ref offset);

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            offset += 19;   // Skip SWC and input states

            // A type byte of 0 means the four bytes hold an integer; any other value means a float.
            return bytecode.ToByte(ref offset) == 0 ? bytecode.ToInt32(ref offset).ToString() : bytecode.ToFloat(ref offset).ToString();
        }
    }
}
