using System.Linq;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Base for the AND, OR and XOR gates. Their record (LogicGate.ToBytecode) holds the inverse
    /// flag, the edge flag and the argument list but no output, so the output is worked out from
    /// the inputs whenever it is needed.
    /// </summary>
    internal abstract class DiagramLogicGateViewModel : DiagramLogicElementViewModel
    {
        public DiagramLogicGateViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        protected abstract bool DoOperation(bool[] arguments);

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            bool isInverseOutput = bytes[offset] != 0;
            offset += 2;    // IsInverseOutput, IsFrontRecognition
            offset += 1 + bytes[offset] * 6;    // Number of arguments and the arguments

            // The inputs already hold the states of the elements before this one.
            bool state = DoOperation(Inputs.Select(input => input.State == "1").ToArray()) != isInverseOutput;
            SetStateOfOutput(Outputs[0], state ? "1" : "0");

            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Nothing is stored: steps over the function code, the two flags and the arguments.
            offset += 3;
            bytecode.ToListOfFunctionArguments(ref offset);

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            offset++;   // SWC
            bool isInverseOutput = bytecode.ToBoolean(ref offset);
            offset++;   // IsFrontRecognition

            bool[] arguments = new bool[bytecode.ToByte(ref offset)];
            for (int i = 0; i < arguments.Length; i++)
            {
                arguments[i] = bool.Parse(GetInputValue(bytecode, ref offset));
            }

            return (DoOperation(arguments) != isInverseOutput).ToString();
        }
    }
}
