namespace Tumbleweed.ViewModels
{
    using System;
    using System.Xml.Linq;
    using Helpers;
    using FunctionalElements;

    /// <summary>
    /// View Model of DiagramIntegerVariableValue
    /// </summary>
    internal sealed class DiagramIntegerVariableValueViewModel : DiagramVariableValueViewModel
    {
        // XElement item name
        private const string ItemName = "IntegerVariableValue";

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramIntegerVariableValueViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramIntegerVariableValueViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {      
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
            // Every connector of this block is an integer, whatever the type or index passed in.
            return FunctionalElement.DataType.Integer;
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            // The element name is the tag this block is saved under, so renaming it changes the
            // saved XML.
            XElement element = new XElement(DiagramIntegerVariableValueViewModel.ItemName);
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
            // The first two bytes at the offset are read as the variable id, in the byte order of
            // this machine.
            var variableId = BitConverter.ToUInt16(bytes, offset);

            // The device's stored attribute text for the variable is shown as the output state as
            // it stands.
            this.SetStateOfOutput(
                this.Outputs[0],
                ((Variable)this.Diagram.Device.GetIntegerVariable(variableId).Attributes).Value);
            // Only the two-byte id is consumed, so the next block's data starts right after it.
            offset += sizeof(ushort);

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
            // The block has no state of its own to update during simulation, so it only steps over
            // the function code and the variable index.
            return offset + 1 + sizeof(ushort);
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
            // Skips one leading byte before the variable index; the index is read from the byte
            // after it.
            ++offset;
            var variableIndex = bytecode.ToUInt16(ref offset);
            // The simulated variable value is returned as text for display on the output.
            return bytecode.GetIntegerVariableValue(variableIndex).ToString();
        }
    }
}
