namespace Tumbleweed.ViewModels
{
    using FunctionalElements;
    using System.Xml.Linq;
    using Helpers;

    /// <summary>
    /// View Model of DiagramAnalogSinkSignal
    /// </summary>
    internal sealed class DiagramAnalogSinkSignalViewModel : DiagramSinkSignalViewModel
    {
        /// <summary>
        /// The element name is the tag this block is saved under, so renaming it changes the saved
        /// XML.
        /// </summary>
        public const string ItemName = "AnalogSinkSignal";

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramAnalogSinkSignalViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramAnalogSinkSignalViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        /// <inheritdoc/>
        public override double InputConnectorOffset
        {
            get
            {
                // Places the input connector to match the other blocks that are 125 units wide.
                return 37.5;
            }
        }

        /// <inheritdoc/>
        protected override double CalculateHeight()
        {
            // Height follows the input count: one input gives (1 + 1) * 25 = 50.
            return (this.NumberOfInputs + 1) * 25.0;
        }

        /// <summary>
        /// Gets the <see cref="FunctionalElement.DataType"/> of the connector depending on <param name="type"/> and <param name="index"/>
        /// </summary>
        /// <param name="type">Type of connector</param>
        /// <param name="index">Indexo of connector</param>
        /// <returns>Data type of the connector</returns>
        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // Every connector of this block is real, whatever the type or index passed in.
            return FunctionalElement.DataType.Real;
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            // The element name is the tag this block is saved under, so renaming it changes the
            // saved XML.
            XElement element = new XElement(DiagramAnalogSinkSignalViewModel.ItemName);
            return base.ToXElement(element);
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
            // Skips this block's data without changing it: 1 + 6 + 4 = 11 bytes.
            return offset + sizeof(byte) + 6 + sizeof(int);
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
            // Analog Sink has no output value
            return 0.ToString();
        }
    }
}
