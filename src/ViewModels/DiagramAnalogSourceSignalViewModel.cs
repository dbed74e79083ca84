namespace Tumbleweed.ViewModels
{
    using FunctionalElements;
    using Helpers;
    using System.Xml.Linq;

    /// <summary>
    /// View Model of DiagramAnalogSourceSignal
    /// </summary>
    internal sealed class DiagramAnalogSourceSignalViewModel : DiagramSourceSignalViewModel
    {
        // XElement item name
        private const string ItemName = "AnalogSourceSignal";

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramAnalogSourceSignalViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramAnalogSourceSignalViewModel(DiagramViewModel parentDiagram) :
            base(parentDiagram)
        {
        }

        /// <inheritdoc/>
        public override double OutputConnectorOffset
        {
            get
            {
                // Places the output connector to match the other blocks that are 125 units wide.
                return 37.5;
            }
        }

        /// <inheritdoc/>
        protected override double CalculateHeight()
        {
            // Height follows the output count: one output gives (1 + 1) * 25 = 50.
            return (this.NumberOfOutputs + 1) * 25.0;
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
            XElement element = new XElement(DiagramAnalogSourceSignalViewModel.ItemName);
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
            // Skips four bytes before the output value.
            offset += sizeof(int);
            // Returns the offset past the value, which is where the next block's data begins.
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
            // Analog Source has no input values: steps over the function code, the signal ID and
            // the calibration factor.
            return offset + 1 + sizeof(int) + sizeof(float);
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
            // Always shows 0 in simulation, whatever the bytecode holds.
            return 0.ToString();
        }
    }
}
