/*
 * Integer constant block: saved under the IntegerConstant element name, with every connector typed
 * Integer. Its value is read from a record of one function-code byte followed by a four-byte int.
 */
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Integer Constant: the output is the integer value that IntegerConstant.ToBytecode writes
    /// after the function code.
    /// </summary>
    internal sealed class DiagramIntegerConstantViewModel : DiagramConstantViewModel
    {
        private const string ItemName = "IntegerConstant";

        public DiagramIntegerConstantViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Integer;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // The record is a fixed five bytes, so an element at offset 40 hands the next element
            // offset 45. Nothing is written here, because the value does not change while the
            // program runs.
            return offset + 1 + sizeof(int);   // Skip function code and value
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            ++offset;   // Skip function code
            return bytecode.ToInt32(ref offset).ToString();
        }
    }
}
