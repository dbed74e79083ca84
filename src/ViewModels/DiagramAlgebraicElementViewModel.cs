using System.Threading;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Base for the algebraic blocks; every connector is Real. Execute, GetOutputValue and
    /// SetOutputStates here follow the record of Subtraction, Division and Modulus: one argument per
    /// input, then the output data type and the result. Addition and Multiplication override them.
    /// </summary>
    internal abstract class DiagramAlgebraicElementViewModel : DiagramFunctionalElementViewModel
    {
        public DiagramAlgebraicElementViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        protected abstract float DoOperation(float[] arguments);

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Real;
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += NumberOfInputs * 6;   // Skip input states
            offset = SetDataTypeOfOutput(Outputs[0], bytes, offset);

            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            float result = DoOperation(GetArguments(bytecode, ref offset, NumberOfInputs));

            bytecode.FromByte(1, ref offset);   // Float
            bytecode.FromFloat(result, ref offset);

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            offset += 1 + NumberOfInputs * 6;   // Skip SWC and input states

            // A type byte of 0 means the four bytes hold an integer; any other value means a float.
            return bytecode.ToByte(ref offset) == 0 ? bytecode.ToInt32(ref offset).ToString() : bytecode.ToFloat(ref offset).ToString();
        }

        /// <summary>
        /// Reads the values of count arguments starting at offset.
        /// </summary>
        protected float[] GetArguments(Bytecode bytecode, ref int offset, int count)
        {
            float[] arguments = new float[count];
            for (int i = 0; i < count; i++)
            {
                arguments[i] = float.Parse(GetInputValue(bytecode, ref offset));
            }

            return arguments;
        }
    }
}
