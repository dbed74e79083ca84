/*
 * Diagram block for a system clock with no inputs and one Integer output, 25 wide. Its state
 * record holds an 8-byte time, which SetOutputStates skips without reading. Execute skips the same
 * time along with the function code.
 */
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    ///  Системные часы
    /// </summary>
    sealed class DiagramClockViewModel : DiagramFunctionalElementViewModel
    {
        const string ItemName = "Clock";

        public DiagramClockViewModel(DiagramViewModel parentDiagram) 
            : base(parentDiagram)
        {
            Width = 25;
            NumberOfInputs = 0;
            NumberOfOutputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Integer;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // The 8 bytes are stepped over and nothing is written to Outputs here. The output
            // connector's state is therefore not refreshed from the device.
            offset += 8;
            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Does no simulation, and the displayed value is always "0". Steps over the function
            // code and the 8-byte time.
            return offset + 1 + sizeof(long);
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "0";
        }
    }
}
