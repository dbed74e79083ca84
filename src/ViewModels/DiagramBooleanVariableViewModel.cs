/*
 * Diagram block that stores a Boolean into a project variable, with every connector Boolean.
 * Execute copies the input value into the variable slot whose index follows the input reference in
 * the bytecode.
 */
using System;
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramBooleanVariableViewModel : DiagramVariableViewModel
    {
        const string ItemName = "BooleanVariable";

        public DiagramBooleanVariableViewModel(DiagramViewModel parentDiagram)
             : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Boolean;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            ++offset;   // datatype, let's assume that it is always should be Boolean
            // GetInputValue advances offset past the input reference, so the 16-bit variable index
            // is read from the bytes right after it.
            string stringInputValue = GetInputValue(bytecode, ref offset);
            int variableIndex = bytecode.ToUInt16(ref offset);

            // bool.Parse accepts "True" or "False" in any letter case, ignoring surrounding
            // whitespace, and throws on any other text.
            bytecode.SetVariableValue(variableIndex, 
                bool.Parse(stringInputValue));

            // The returned offset points past the index, where the next element's record begins.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "false";
        }
    }
}
