namespace Tumbleweed.ViewModels
{
    using System.Xml.Linq;
    using System.Threading;
    using Helpers;
    using FunctionalElements;

    /// <summary>
    /// View Model of DiagramLimit
    /// </summary>
    internal sealed class DiagramLimitViewModel : DiagramFunctionalElementViewModel
    {
        // XElement item name
        public const string ItemName = "Limit";

        // Input connector indices
        public const int MaxInputIndex = 0;
        /// <summary>
        /// Execute reads x first, then max, then min, so the read order differs from these
        /// connector indices.
        /// </summary>
        public const int XInputIndex = 1;
        public const int MinInputIndex = 2;

        // Output connector indices
        public const int ValueOutputIndex = 0;
        /// <summary>
        /// This output is true when the value was clamped in this cycle.
        /// </summary>
        public const int IsLimitedOutputIndex = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramLimitViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramLimitViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Exactly three inputs and two outputs; the min and max prevent changing the input
            // count.
            this.Width = 100.0;
            this.NumberOfInputs = 3;
            this.NumberOfOutputs = 2;
            this.MaxNumberOfInputs = 3;
            this.MinNumberOfInputs = 3;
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
            // Every connector is real except the limited output, which is boolean.
            return type != ConnectorViewModel.ConnectorType.Output ||
                   index != DiagramLimitViewModel.IsLimitedOutputIndex ? 
                   FunctionalElement.DataType.Real : 
                   FunctionalElement.DataType.Boolean;
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            // The element name is the tag this block is saved under, so renaming it changes the
            // saved XML.
            XElement element = new XElement(DiagramLimitViewModel.ItemName);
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
            // Skips 18 bytes of input data before the output type byte.
            offset += 18;
            // The type byte comes before the value it describes, so it must be read first.
            offset = this.SetDataTypeOfOutput(this.Outputs[DiagramLimitViewModel.ValueOutputIndex], bytes, offset);
            offset = this.SetStateOfOutput(this.Outputs[DiagramLimitViewModel.ValueOutputIndex], bytes, offset);
            // Each call returns the offset past the value it read, so the calls must stay in
            // output order.
            offset = this.SetStateOfOutput(this.Outputs[DiagramLimitViewModel.IsLimitedOutputIndex], bytes, offset);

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
            // Increment offset
            offset++;

            // Get parameters in Real
            float x = float.Parse(this.GetInputValue(bytecode, ref offset));
            // Parsing uses the current culture, the one GetOutputValue writes the input text with.
            float max = float.Parse(this.GetInputValue(bytecode, ref offset));
            float min = float.Parse(this.GetInputValue(bytecode, ref offset));

            // Apply limit
            bool limited = false;
            // The max check runs first; when min is above max the result ends at min.
            if (x > max)
            {
                x = max;
                limited = true;
            }

            // With max 10 and min 0, x = 12 gives 10 and x = -3 gives 0; both set the flag.
            if (x < min)
            {
                x = min;
                limited = true;
            }

            // Store in byte code
            bytecode.FromByte(1, ref offset);
            bytecode.FromFloat(x, ref offset);
            bytecode.FromBoolean(limited, ref offset);

            // Returns the offset past the written output.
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
            // 18 bytes of input data plus one leading byte come before the type byte.
            offset += 19;
            var dataType = bytecode.ToByte(ref offset);

            switch (outputIndex)
            {
                case DiagramLimitViewModel.ValueOutputIndex:
                    // A type byte of 0 means the four bytes hold an integer; any other value means
                    // a float.
                    value = dataType == 0 ? bytecode.ToInt32(ref offset).ToString() : bytecode.ToFloat(ref offset).ToString();
                    break;
                case DiagramLimitViewModel.IsLimitedOutputIndex:
                    // The flag comes after the four-byte value.
                    offset += sizeof(int);
                    value = bytecode.ToBoolean(ref offset).ToString();
                    break;
            }

            return value;
        }
    }
}
