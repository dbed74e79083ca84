/*
 * Diagram block with one to sixteen inputs of unspecified type and two Boolean outputs. Beyond the
 * base data, the only saved setting is the input count, which ToXElement writes as an attribute
 * and FromXElement restores after the base has read the rest. During simulation it does no work
 * and consumes no bytecode.
 */
using System;
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramConditionalElementViewModel : DiagramFunctionalElementViewModel
    {
        const string ItemName = "ConditionalElement";
        const string NumberOfInputsAttributeName = "NumberOfInputs";

        public DiagramConditionalElementViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            Width = 200;
            NumberOfInputs = 1;
            NumberOfOutputs = 2;
            MaxNumberOfInputs = 16;
            MinNumberOfInputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            if (type == ConnectorViewModel.ConnectorType.Output)
                return FunctionalElement.DataType.Boolean;

            return FunctionalElement.DataType.Unknown;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attr = xelement.Attribute(NumberOfInputsAttributeName);
            int numberInputs;
            // A missing or non-numeric attribute leaves NumberOfInputs at its current value, which
            // is 1 from the constructor for a new element.
            if (attr != null && int.TryParse(attr.Value, out numberInputs))
                NumberOfInputs = numberInputs;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            // Written with int.ToString, the same form that int.TryParse in FromXElement reads
            // back.
            xelement.SetAttributeValue(NumberOfInputsAttributeName, NumberOfInputs.ToString());
            return base.ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {  
            return offset - 1;    // The record is empty: there is no function byte to skip
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {

            // Returning the offset unchanged means the next element's record is read from this
            // same position.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "false";
        }
    }
}
