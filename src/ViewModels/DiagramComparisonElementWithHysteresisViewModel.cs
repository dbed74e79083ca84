using System;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Base for two-operand comparators with a hysteresis input. Subclasses only supply
    /// DoOperation; the bytecode holds the operands as x, y, hysteresis (see
    /// ComparisonElementWithHysteresis.ToBytecode), which is the order Execute reads them.
    /// </summary>
    abstract class DiagramComparisonElementWithHysteresisViewModel : DiagramFunctionalElementViewModel
    {
        public override double OutputConnectorOffset
        {
            get { return 37.5; }
        }

        /// <summary>
        /// Values double as connector indices; IIDX_NUMBER_OF_INPUTS must stay last because it is
        /// used as the input count.
        /// </summary>
        public enum InputIdx
        {
            IIDX_X,
            IIDX_ABS_HYST_VALUE,
            IIDX_Y,
            IIDX_NUMBER_OF_INPUTS
        }

        public DiagramComparisonElementWithHysteresisViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            NumberOfInputs = (int)InputIdx.IIDX_NUMBER_OF_INPUTS;
            MaxNumberOfInputs = NumberOfInputs;
            NumberOfOutputs = 1;
            Width = 75;
        }

        public override FunctionalElement.DataType
        GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            if (type == ConnectorViewModel.ConnectorType.Output)
                return FunctionalElement.DataType.Boolean;

            return FunctionalElement.DataType.Real;
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // Skips the 18 bytes ahead of the output state in this element's block before reading
            // the Boolean output.
            offset += 18;
            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Skips the one-byte datatype tag, so the three inputs are read in bytecode order: x,
            // y, hysteresis.
            ++offset;   // datatype, let's assume that it is always should be Real
            float x = float.Parse(GetInputValue(bytecode, ref offset));
            float y = float.Parse(GetInputValue(bytecode, ref offset));
            float absHystValue = float.Parse(GetInputValue(bytecode, ref offset));

            // Execute writes the result right after the last input, so the offset it returns
            // points past the output.
            bool output = DoOperation(x, y, absHystValue);

            bytecode.FromBoolean(output, ref offset);
            return offset;
        }

        protected abstract bool DoOperation(float leftOperand, float rightOperand, float hysteresisValue);

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // One byte more than SetOutputStates skips, because GetOutputValue starts at the
            // datatype byte that Execute steps over.
            offset += 19;
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }
}
