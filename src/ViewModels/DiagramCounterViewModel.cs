namespace Tumbleweed.ViewModels
{
    using System.Xml.Linq;
    using FunctionalElements;
    using Helpers;

    /// <summary>
    /// View Model of DiagramCounter
    /// </summary>
    internal sealed class DiagramCounterViewModel : DiagramFunctionalElementViewModel
    {
        // XElement item name
        public const string ItemName = "Counter";

        // Input connector indices
        public const int IncrementInputIndex = 0;
        /// <summary>
        /// Six inputs in all; the upper limit, initial value and lower limit carry integers.
        /// </summary>
        public const int DecrementInputIndex = 1;
        /// <summary>
        /// Execute reads the initial value before the upper limit, so the read order differs from
        /// these connector indices.
        /// </summary>
        public const int ResetInputIndex = 2;
        public const int UpperLimitInputIndex = 3;
        public const int InitialValueInputIndex = 4;
        public const int LowerLimitInputIndex = 5;

        // Output connector indices
        public const int CounterOutputIndex = 0;
        /// <summary>
        /// The upper and lower limit flags follow the count in the stored state.
        /// </summary>
        public const int IsUpperLimitOutputIndex = 1;
        public const int IsLowerLimitOutputIndex = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramCounterViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramCounterViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Six inputs and three outputs; the input count bounds are set separately below.
            this.Width = 125.0;
            this.NumberOfInputs = 6;
            this.NumberOfOutputs = 3;
            this.MaxNumberOfInputs = 6;
            this.MinNumberOfInputs = 6;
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
            // Height follows the six inputs: (6 + 1) * 25 = 175.
            return (this.NumberOfInputs + 1) * 25.0;
        }

        /// <summary>
        /// Gets the value of the data type for given Connector
        /// </summary>
        /// <param name="type">Type of connector</param>
        /// <param name="index">The connector index</param>
        /// <returns>Data Type</returns>
        public override FunctionalElement.DataType GetConnectorDataType(
            ConnectorViewModel.ConnectorType type,
            int index)
        {
            // Set default type as boolean
            FunctionalElement.DataType dataType = FunctionalElement.DataType.Boolean;

            // Check if it's the counter and if it's the upper or lower limit and assign a integer data type
            if ((type == ConnectorViewModel.ConnectorType.Output && index == DiagramCounterViewModel.CounterOutputIndex) ||
                (type == ConnectorViewModel.ConnectorType.Input && 
                    (index == DiagramCounterViewModel.UpperLimitInputIndex ||
                     index == DiagramCounterViewModel.InitialValueInputIndex ||
                     index == DiagramCounterViewModel.LowerLimitInputIndex)))
            {
                // Change to integer data
                dataType = FunctionalElement.DataType.Integer;
            }

            // Return the value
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
            XElement element = new XElement(DiagramCounterViewModel.ItemName);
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
            // Skips 36 bytes of input data before the stored count.
            offset += 36;
            // Each call returns the offset past the value it read, so the calls must stay in
            // output order.
            offset = this.SetStateOfOutput(this.Outputs[DiagramCounterViewModel.CounterOutputIndex], bytes, offset);
            offset = this.SetStateOfOutput(this.Outputs[DiagramCounterViewModel.IsUpperLimitOutputIndex], bytes, offset);
            offset = this.SetStateOfOutput(this.Outputs[DiagramCounterViewModel.IsLowerLimitOutputIndex], bytes, offset);
            // Skips the two stored previous edge flags, which have no outputs of their own.
            offset += sizeof(bool) * 2;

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
            bool increment = bool.Parse(this.GetInputValue(bytecode, ref offset));
            // Inputs are read in stored order; bool.Parse and int.Parse throw on other text.
            bool decrement = bool.Parse(this.GetInputValue(bytecode, ref offset));
            bool reset = bool.Parse(this.GetInputValue(bytecode, ref offset));
            int initialValue = int.Parse(this.GetInputValue(bytecode, ref offset));
            int upperLimit = int.Parse(this.GetInputValue(bytecode, ref offset));
            int lowerLimit = int.Parse(this.GetInputValue(bytecode, ref offset));

            // Initialize byte-code
            int byteCodeOffset = offset;

            // Get stored values
            int count = bytecode.ToInt32(ref offset);
            // Skips two bytes between the count and the previous edge flags.
            offset += sizeof(ushort);
            // Previous increment and decrement inputs, read in that order, are used to detect
            // rising edges.
            bool previousIncrement = bytecode.ToBoolean(ref offset);
            bool previousDecrement = bytecode.ToBoolean(ref offset);

            // Reset if enabled
            if (reset)
            {
                // Reset loads the initial value before both edge checks, which still apply in the
                // same cycle.
                count = initialValue;
            }

            // Counts up only on a false to true change of the increment input.
            if (!previousIncrement && increment)
            {
                count++;
            }

            // Rising edges on both inputs in one cycle cancel out and leave the count unchanged.
            if (!previousDecrement && decrement)
            {
                count--;
            }

            // Set bytecode
            bytecode.FromInt32(count, ref byteCodeOffset);
            // Both flags may be true at once when the upper limit is at or below the lower limit.
            bytecode.FromBoolean(count >= upperLimit, ref byteCodeOffset);
            bytecode.FromBoolean(count <= lowerLimit, ref byteCodeOffset);
            // Stores this cycle's inputs so the next cycle can detect edges.
            bytecode.FromBoolean(increment, ref byteCodeOffset);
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
            // An output index other than the three known ones returns an empty string.
            string value = string.Empty;
            // 36 bytes of input data plus one leading byte come before the stored count.
            offset += 36;
            offset++;

            switch (outputIndex)
            {
                case DiagramCounterViewModel.CounterOutputIndex:
                    value = bytecode.ToInt32(ref offset).ToString();
                    break;
                case DiagramCounterViewModel.IsUpperLimitOutputIndex:
                    offset += sizeof(int);
                    value = bytecode.ToBoolean(ref offset).ToString();
                    break;
                case DiagramCounterViewModel.IsLowerLimitOutputIndex:
                    // Skips the four-byte count and the upper limit flag.
                    offset +=  sizeof(int) + sizeof(bool);
                    value = bytecode.ToBoolean(ref offset).ToString();
                    break;
            }

            return value;
        }
    }
}
