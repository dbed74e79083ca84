namespace Tumbleweed.ViewModels
{
    using Helpers;
    using FunctionalElements;
    using System.Threading;

    /// <summary>
    /// Abstract class for Diagram comparison elements such as less or equal and greater or equal
    /// </summary>
    internal abstract class DiagramComparisonElementViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Executes comparison operation
        /// Needs to override this method if a new comparison is needed
        /// </summary>
        /// <param name="leftOperand">Left most operator</param>
        /// <param name="rightOperand">Right most operator</param>
        /// <returns>Comparison result</returns>
        protected abstract bool DoOperation(float leftOperand, float rightOperand);

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramComparisonElementViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramComparisonElementViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Two real inputs compared into one boolean output.
            this.NumberOfInputs = 2;
            this.NumberOfOutputs = 1;
            this.Width = 50.0;
        }

        /// <inheritdoc/>
        public override double OutputConnectorOffset
        {
            get
            {
                // A smaller offset than other blocks, as this block is only 50 units wide.
                return 25.0;
            }
        }

        /// <summary>
        /// Gets the <see cref="FunctionalElement.DataType"/> of the connector depending on <param name="type"/> and <param name="index"/>
        /// </summary>
        /// <param name="type">Type of connector</param>
        /// <param name="index">Indexo of connector</param>
        /// <returns>Data type of the connector</returns>
        public override FunctionalElement.DataType GetConnectorDataType(
            ConnectorViewModel.ConnectorType type,
            int index)
        {
            // Both inputs are real and the single output is boolean.
            return (type != ConnectorViewModel.ConnectorType.Output) ? FunctionalElement.DataType.Real : FunctionalElement.DataType.Boolean;
        }

        /// <summary>
        /// Sets output states using <param name="bytes"/>
        /// </summary>
        /// <param name="bytes">Byte array</param>
        /// <param name="offset">Current byte array offset</param>
        /// <returns>New offset post processing</returns>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // Skips 12 bytes of input data before the result.
            offset += 12;
            // Returns the offset past the result, which is where the next block's data begins.
            return this.SetStateOfOutput(this.Outputs[0], bytes, offset);
        }

        /// <summary>
        /// Executes the byte code and changes <param name="bytecode"/> values depending on functionality
        /// </summary>
        /// <param name="bytecode">Bytecode to operate on</param>
        /// <param name="offset">Current bytecode offset</param>
        /// <param name="cycleDurationMs">Processing cycle duration in milliseconds</param>
        /// <returns>New offset post processing</returns>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Move the offset
            offset++;

            // Initialize parameters
            float inputValue1 = float.Parse(this.GetInputValue(bytecode, ref offset));
            // The first input read becomes the left operand; reading them in the other order would
            // invert the comparison.
            float inputValue2 = float.Parse(this.GetInputValue(bytecode, ref offset));

            // Execute specific operation
            bool result = this.DoOperation(inputValue1, inputValue2);

            // Store result in output
            bytecode.FromBoolean(result, ref offset);

            // Returns the offset past the written result.
            return offset;
        }

        /// <summary>
        /// Gets the output value
        /// </summary>
        /// <param name="bytecode">Bytecode</param>
        /// <param name="offset">Bytecode offset</param>
        /// <param name="outputIndex">Element output index</param>
        /// <returns>Output value</returns>
        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // 12 bytes of input data plus one leading byte come before the result.
            offset += 13;
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }
}
