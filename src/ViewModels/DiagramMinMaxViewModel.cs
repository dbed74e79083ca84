namespace Tumbleweed.ViewModels
{
    using System.Windows.Input;
    using System.Threading;
    using System.Xml.Linq;
    using Helpers;
    using FunctionalElements;

    /// <summary>
    /// View Model of DiagramMinMax
    /// </summary>
    internal sealed class DiagramMinMaxViewModel : DiagramFunctionalElementViewModel
    {
        // Output index
        private const int MaxOutputIndex = 0;
        /// <summary>
        /// The max output comes first in the stored state, followed by the min output.
        /// </summary>
        private const int MinOutputIndex = 1;

        // XElement item names
        private const string ItemName = "MinMax";
        /// <summary>
        /// Attribute names in the saved XML; renaming them breaks loading of saved diagrams.
        /// </summary>
        private const string NumberOfInputsAttributeName = "NumberOfInputs";
        private const string IsMinOutputEnabledAttributeName = "Min";
        private const string IsMaxOutputEnabledAttributeName = "Max";

        /// <summary>
        /// Gets or sets a boolean value indicating whether the minimum output is enabled
        /// </summary>
        public bool IsMinOutputEnabled
        {
            get
            {
                // Enabling an output is the same as showing its connector, so the flag and
                // connector visibility stay in step.
                return this.Outputs[MinOutputIndex].IsVisible;
            }

            set
            {
                // Notifications fire only on a real change, so setting the same value raises no
                // events.
                if (this.Outputs[MinOutputIndex].IsVisible != value)
                {
                    NotifyPropertyChanging("IsMinOutputEnabled");
                    this.Outputs[MinOutputIndex].IsVisible = value;
                    NotifyPropertyChanged("IsMinOutputEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the maximum output is enabled
        /// </summary>
        public bool IsMaxOutputEnabled
        {
            get
            {
                return this.Outputs[MaxOutputIndex].IsVisible;
            }

            set
            {
                // Notifications fire only on a real change, so setting the same value raises no
                // events.
                if (this.Outputs[MaxOutputIndex].IsVisible != value)
                {
                    NotifyPropertyChanging("IsMaxOutputEnabled");
                    this.Outputs[MaxOutputIndex].IsVisible = value;
                    NotifyPropertyChanged("IsMaxOutputEnabled");
                }
            }
        }

        /// <summary>
        /// Gets the Minimum button command
        /// </summary>
        public ICommand MinOutputToggleCommand { get; } = new MinButtonCommand();

        /// <summary>
        /// Gets the Maximum button command
        /// </summary>
        public ICommand MaxOutputToggleCommand { get; } = new MaxButtonCommand();

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramMinMaxViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramMinMaxViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Starts with two inputs and allows up to 16; the input count is saved and restored
            // from XML.
            this.Width = 75.0;
            this.NumberOfInputs = 2;
            this.NumberOfOutputs = 2;
            // Sets only an upper bound on inputs; the lower bound is not set here.
            this.MaxNumberOfInputs = 16;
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
            // Every connector of this block is real, whatever the type or index passed in.
            return FunctionalElement.DataType.Real;
        }

        /// <summary>
        /// Initializes the diagram element with the parameters in an XElement
        /// </summary>
        /// <param name="xelement">XElement with the parameters</param>
        public override void FromXElement(XElement xelement)
        {
            // The base reads its own data first, so the settings below override it.
            base.FromXElement(xelement);

            // Retrieve number of inputs
            var numInputsAttribute = xelement.Attribute(DiagramMinMaxViewModel.NumberOfInputsAttributeName);
            if (numInputsAttribute != null)
            {
                // A missing or non-numeric input count keeps the current value.
                if (int.TryParse(numInputsAttribute.Value, out var numInputs))
                {
                    this.NumberOfInputs = numInputs;
                }
            }

            // Retrieve min option
            var minAttribute = xelement.Attribute(DiagramMinMaxViewModel.IsMinOutputEnabledAttributeName);
            if (minAttribute != null)
            {
                // bool.Parse throws when the attribute is present but is not "True" or "False".
                this.IsMinOutputEnabled = bool.Parse(minAttribute.Value);
            }

            // Retrieve max option
            var maxAttribute = xelement.Attribute(DiagramMinMaxViewModel.IsMaxOutputEnabledAttributeName);
            if (maxAttribute != null)
            {
                this.IsMaxOutputEnabled = bool.Parse(maxAttribute.Value);
            }
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            XElement element = new XElement(DiagramMinMaxViewModel.ItemName);
            // The protected overload below writes these same attributes again; setting them twice
            // leaves one attribute each.
            element.SetAttributeValue(DiagramMinMaxViewModel.NumberOfInputsAttributeName, this.NumberOfInputs.ToString());
            element.SetAttributeValue(DiagramMinMaxViewModel.IsMinOutputEnabledAttributeName, this.IsMinOutputEnabled);
            element.SetAttributeValue(DiagramMinMaxViewModel.IsMaxOutputEnabledAttributeName, this.IsMaxOutputEnabled);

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
            // Each output has a type byte followed by its value; the reads must keep this order.
            offset = this.SetDataTypeOfOutput(this.Outputs[MaxOutputIndex], bytes, offset);
            offset = this.SetStateOfOutput(this.Outputs[MaxOutputIndex], bytes, offset);
            offset = this.SetDataTypeOfOutput(this.Outputs[MinOutputIndex], bytes, offset);
            offset = this.SetStateOfOutput(this.Outputs[MinOutputIndex], bytes, offset);

            // Increment offset for the number of inputs and the inputs
            offset += sizeof(byte) + (bytes[offset] * (sizeof(byte) + 5));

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

            // Store initial offset for output bytecode
            int offsetCopy = offset;

            // Increment offset for max and min values
            offset += sizeof(byte) + sizeof(float) + sizeof(byte) + sizeof(float);

            // Initialize min and max
            float min = float.MaxValue;
            float max = float.MinValue;

            // Number of inputs
            byte inputs = bytecode.ToByte(ref offset);
            // The loop runs once per input given by the count byte.
            while (inputs > 0)
            {
                // Decrement inputs
                inputs--;

                // Get value
                float inputValue = float.Parse(this.GetInputValue(bytecode, ref offset));

                // Store new max
                if (inputValue > max)
                {
                    max = inputValue;
                }

                // Store new min
                if (inputValue < min)
                {
                    min = inputValue;
                }
            }

            // Store min and max
            bytecode.FromByte(1, ref offsetCopy);
            bytecode.FromFloat(max, ref offsetCopy);
            bytecode.FromByte(1, ref offsetCopy);
            bytecode.FromFloat(min, ref offsetCopy);

            // Returns the offset past the inputs, not the write offset.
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

            // Increment offset
            ++offset;

            switch (outputIndex)
            {
                case DiagramMinMaxViewModel.MaxOutputIndex:
                    // A type byte of 0 means the four bytes hold an integer; any other value means
                    // a float.
                    value = bytecode.ToByte(ref offset) == 0 ? bytecode.ToInt32(ref offset).ToString() : bytecode.ToFloat(ref offset).ToString();
                    break;
                case DiagramMinMaxViewModel.MinOutputIndex:
                    // Skips the max type byte and value to reach the min output.
                    offset += sizeof(byte) + sizeof(float);
                    value = bytecode.ToByte(ref offset) == 0 ? bytecode.ToInt32(ref offset).ToString() : bytecode.ToFloat(ref offset).ToString();
                    break;
            }

            return value;
        }

        /// <summary>
        /// calculates the height of the block
        /// </summary>
        /// <returns>Calculated Height</returns>
        protected override double CalculateHeight()
        {
            // Height grows with the input count: 16 inputs give (16 + 1) * 25 = 425.
            return (this.NumberOfInputs + 1) * 25.0;
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <param name="xelement">XElement to be filled</param>
        /// <returns>Output <see cref="XElement"/></returns>
        protected override XElement ToXElement(XElement xelement)
        {
            // Writes the same attributes as the public ToXElement, so both paths save the input
            // count and output flags.
            xelement.SetAttributeValue(DiagramMinMaxViewModel.NumberOfInputsAttributeName, this.NumberOfInputs.ToString());
            xelement.SetAttributeValue(DiagramMinMaxViewModel.IsMinOutputEnabledAttributeName, this.IsMinOutputEnabled);
            xelement.SetAttributeValue(DiagramMinMaxViewModel.IsMaxOutputEnabledAttributeName, this.IsMaxOutputEnabled);

            return base.ToXElement(xelement);
        }

        /// <summary>
        /// Min button command
        /// </summary>
        private class MinButtonCommand : ICommand
        {
            /// <summary>
            /// Event handler raised when CanExecute
            /// </summary>
            public event System.EventHandler CanExecuteChanged
            {
                add
                {
                    // Hooking into RequerySuggested lets WPF recheck CanExecute without raising
                    // the event directly.
                    CommandManager.RequerySuggested += value;
                }

                remove
                {
                    CommandManager.RequerySuggested -= value;
                }
            }

            /// <summary>
            /// Check whether the command can be executed
            /// </summary>
            /// <param name="parameter">Command parameter</param>
            /// <returns>Enable button</returns>
            public bool CanExecute(object parameter)
            {
                // Enabled only when a parameter is given; Execute ignores anything that is not a
                // MinMax block.
                return parameter != null;
            }

            /// <summary>
            /// Execute command
            /// </summary>
            /// <param name="parameter">Command parameter</param>
            public void Execute(object parameter)
            {
                // Only a MinMax block passed as the parameter is toggled.
                if (parameter is DiagramMinMaxViewModel minMax)
                {
                    minMax.IsMinOutputEnabled = !minMax.IsMinOutputEnabled;
                }
            }
        }

        /// <summary>
        /// Max button command
        /// </summary>
        private class MaxButtonCommand : ICommand
        {
            /// <summary>
            /// Event handler raised when CanExecute
            /// </summary>
            public event System.EventHandler CanExecuteChanged
            {
                add
                {
                    // Hooking into RequerySuggested lets WPF recheck CanExecute without raising
                    // the event directly.
                    CommandManager.RequerySuggested += value;
                }

                remove
                {
                    CommandManager.RequerySuggested -= value;
                }
            }

            /// <summary>
            /// Check whether the command can be executed
            /// </summary>
            /// <param name="parameter">Command parameter</param>
            /// <returns>Enable button</returns>
            public bool CanExecute(object parameter)
            {
                // Enabled only when a parameter is given; Execute ignores anything that is not a
                // MinMax block.
                return parameter != null;
            }

            /// <summary>
            /// Execute command
            /// </summary>
            /// <param name="parameter">Command parameter</param>
            public void Execute(object parameter)
            {
                // Only a MinMax block passed as the parameter is toggled.
                if(parameter is DiagramMinMaxViewModel minMax)
                {
                    minMax.IsMaxOutputEnabled = !minMax.IsMaxOutputEnabled;
                }
            }
        }
    }
}
