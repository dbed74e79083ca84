/*
 * Logical NOT element with one input and one output, saved as a NotFunction element. During
 * execution it negates its input in a shared Bytecode buffer, and it reads its output state back
 * from that buffer.
 */
using System.Xml.Linq;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    internal sealed class DiagramNotFunctionViewModel : DiagramLogicElementViewModel
    {
        private const string ItemName = "NotFunction";

        public DiagramNotFunctionViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Setting both limits to one fixes the input count at one.
            NumberOfInputs = 1;
            NumberOfOutputs = 1;
            MaxNumberOfInputs = 1;
            MinNumberOfInputs = 1;
        }

        public override XElement ToXElement()
        {
            var itemElement = new XElement(ItemName);
            return base.ToXElement(itemElement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += 6;
            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Steps past one byte, reads the input as bool text and writes its negation;
            // bool.Parse throws on any other text, and the returned offset lies past the written
            // value.
            offset++;
            bool state = !(bool.Parse(GetInputValue(bytecode, ref offset)));
            bytecode.FromBoolean(state, ref offset);
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Reads at a fixed offset from the element's start; outputIndex is not used, since the
            // element has a single output.
            offset += 7;
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }
}
