namespace Tumbleweed.ViewModels
{
    using System.Xml.Linq;
    using FunctionalElements;
    using Helpers;

    /// <summary>
    /// View Model of DiagramDownCounter
    /// </summary>
    internal sealed class DiagramDownCounterViewModel : DiagramFunctionalElementViewModel
    {
        // XElement item name
        public const string ItemName = "DownCounter";

        // Input connector indices
        public const int DecrementInputIndex = 0;
        /// <summary>
        /// The initial value is the only integer input; the others are boolean.
        /// </summary>
        public const int InitialValueInputIndex = 1;
        /// <summary>
        /// Execute reads reset before the initial value, so the read order differs from these
        /// connector indices.
        /// </summary>
        public const int ResetInputIndex = 2;

        // Output connector indices
        public const int CounterOutputIndex = 0;
        /// <summary>
        /// This output is true while the count is zero or below.
        /// </summary>
        public const int IsLowerLimitOutputIndex = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramDownCounterViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramDownCounterViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Exactly three inputs and two outputs; the min and max prevent changing the input
            // count.
            this.Width = 125.0;
            this.NumberOfInputs = 3;
            this.NumberOfOutputs = 2;
            this.MaxNumberOfInputs = 3;
            this.MinNumberOfInputs = 3;
        }

        /// <inheritdoc/>
        public override double InputConnectorOffset
        {
            get
            {
                return 37.5;
            }
        }

        /// <inheritdoc/>
        public override double OutputConnectorOffset
        {
            get
            {
                return 37.5;
            }
        }

        /// <inheritdoc/>
        protected override double CalculateHeight()
        {
            // Height follows the three inputs: (3 + 1) * 25 = 100.
            return (this.NumberOfInputs + 1) * 25.0;
        }

        /// <summary>
        /// Gets the value of the data type for given Connector
        /// </summary>
        /// <param name="type">Type of connector</param>
        /// <param name="index">The connector index</param>
        /// <returns>Data Type</returns>
        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // Set default value
            FunctionalElement.DataType dataType = FunctionalElement.DataType.Boolean;

            // Check for counter and initial value and change the type
            if ((type == ConnectorViewModel.ConnectorType.Output && index == DiagramDownCounterViewModel.CounterOutputIndex) ||
                (type == ConnectorViewModel.ConnectorType.Input && index == DiagramDownCounterViewModel.InitialValueInputIndex))
            {
                // The count output and the initial value input carry integers; every other
                // connector is boolean.
                dataType = FunctionalElement.DataType.Integer;
            }

            return dataType;
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            // The element name is the tag this block is saved under, so renaming it changes the
            // saved XML.
            XElement element = new XElement(DiagramDownCounterViewModel.ItemName);
            return base.ToXElement(element);
        }

        /// <summary>
        /// Sets output states using <param name="bytes"/>
        /// </summary>
        /// <param name="bytes">Byte array</param>
        /// <param name="offset">Current byte array offset</param>
        /// <returns>New offset post processing</returns>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // Skips 18 bytes of input data before the stored count.
            offset += 18;
            // Each call returns the offset past the value it read, so the calls must stay in
            // output order.
            offset = this.SetStateOfOutput(this.Outputs[DiagramDownCounterViewModel.CounterOutputIndex], bytes, offset);
            offset = this.SetStateOfOutput(this.Outputs[DiagramDownCounterViewModel.IsLowerLimitOutputIndex], bytes, offset);
            // Skips the stored previous decrement flag, which has no output of its own.
            offset += sizeof(bool);

            // The returned offset is where the next block's data begins.
            return offset;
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
            // Skips one leading byte before the input values.
            offset++;

            // Get inputs
            bool decrement = bool.Parse(this.GetInputValue(bytecode, ref offset));
            // Inputs are read in stored order: decrement, reset, initial value; bool.Parse and
            // int.Parse throw on other text.
            bool reset = bool.Parse(this.GetInputValue(bytecode, ref offset));
            int initialValue = int.Parse(this.GetInputValue(bytecode, ref offset));

            // Initialize bytecode
            int byteCodeOffset = offset;

            // Get stored values
            int count = bytecode.ToInt32(ref offset);
            // Skips one byte between the count and the previous decrement flag.
            offset++;
            // The decrement input from the previous cycle, used to detect a rising edge.
            bool previousDecrement = bytecode.ToBoolean(ref offset);

            // Reset if enabled
            if (reset)
            {
                // Reset loads the initial value before the edge check, so a reset to 3 with a
                // rising edge gives 2.
                count = initialValue;
            }

            // Counts down only on a false to true change of the decrement input.
            if (!previousDecrement && decrement)
            {
                // No lower clamp; the count can go below zero.
                count--;
            }

            // Set bytecode
            bytecode.FromInt32(count, ref byteCodeOffset);
            // The lower limit is fixed at zero: a count of 0 or below sets the flag.
            bytecode.FromBoolean(count <= 0, ref byteCodeOffset);
            // Stores this cycle's decrement so the next cycle can detect the edge.
            bytecode.FromBoolean(decrement, ref byteCodeOffset);

            // Returns the read offset, which is already past the stored state, not the write
            // offset.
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
            // An output index other than the two known ones returns an empty string.
            string value = string.Empty;
            // 18 bytes of input data plus one leading byte come before the stored count.
            offset += 18;
            offset++;

            switch (outputIndex)
            {
                case DiagramDownCounterViewModel.CounterOutputIndex:
                    value = bytecode.ToInt32(ref offset).ToString();
                    break;
                case DiagramDownCounterViewModel.IsLowerLimitOutputIndex:
                    // The flag comes after the four-byte count.
                    offset += sizeof(int);
                    value = bytecode.ToBoolean(ref offset).ToString();
                    break;
            }

            return value;
        }
    }
}
