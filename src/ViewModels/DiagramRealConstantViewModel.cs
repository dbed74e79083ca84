/*
 * Real constant block: saved under the RealConstant element name, with every connector typed Real.
 * Its value is read from a record of one function-code byte followed by a four-byte float.
 */
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Real Constant: the output is the float value that RealConstant.ToBytecode writes after the
    /// function code.
    /// </summary>
    internal sealed class DiagramRealConstantViewModel : DiagramConstantViewModel
    {
        private const string ItemName = "RealConstant";

        public DiagramRealConstantViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Real;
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
            // sizeof(float) is 4, so the record spans five bytes and an element at offset 40 is
            // followed by one at 45. Nothing is written, since the constant never changes while
            // running.
            return offset + 1 + sizeof(float);   // Skip function code and value
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            ++offset;   // Skip function code
            // The value is formatted in the current culture, so under a comma-decimal culture 2.5
            // appears as 2,5.
            return bytecode.ToFloat(ref offset).ToString();
        }
    }
}
