/*
 * Diagram block that contains a nested diagram, with a variable number of inputs of unspecified
 * type and Boolean outputs. The nested DiagramViewModel is created empty for the parent's device
 * and is replaced when loading. Saving writes the input and output counts as attributes and the
 * nested diagram as a child element. In simulation it reads no bytecode and shows "false".
 */
using System;
using System.Linq;
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramSubsystemViewModel : DiagramFunctionalElementViewModel
    {
        const string ItemName = "Subsystem";
        const string NumberOfInputsAttributeName = "NumberOfInputs";
        const string NumberOfOutputsAttributeName = "NumberOfOutputs";

        /// <summary>
        /// FromXElement replaces this with a new instance rather than filling the existing one.
        /// </summary>
        public DiagramViewModel DiagramVM;

        public override double InputConnectorOffset
        {
            get { return 37.5; }
        }
        public override double OutputConnectorOffset
        {
            get { return 37.5; }
        }

        public DiagramSubsystemViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            Width = 200;
            // Starts with one input and no outputs; loading may change both.
            NumberOfInputs = 1;
            NumberOfOutputs = 0;
            DiagramVM = new DiagramViewModel(parentDiagram.Device);
        }

        protected override double CalculateHeight()
        {
            // Height follows the inputs only: 3 inputs give (3 + 1) * 25 = 100, and outputs never
            // enlarge it.
            return ((double)NumberOfInputs + 1) * 25;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            if (type == ConnectorViewModel.ConnectorType.Output)
                return FunctionalElement.DataType.Boolean;

            return FunctionalElement.DataType.Unknown;
        }

        public override System.Xml.Linq.XElement ToXElement()
        {
            System.Xml.Linq.XElement xelement = new System.Xml.Linq.XElement(ItemName);
            xelement.SetAttributeValue(NumberOfInputsAttributeName, NumberOfInputs.ToString());
            xelement.SetAttributeValue(NumberOfOutputsAttributeName, NumberOfOutputs.ToString());
            // FromXElement rebuilds the nested diagram from the first child element named
            // "Diagram".
            xelement.Add(DiagramVM.ToXElement());
            return base.ToXElement(xelement);
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attr = xelement.Attribute(NumberOfInputsAttributeName);
            int numberInputs;
            // A missing or non-integer attribute leaves the current input count in place.
            if (attr != null && int.TryParse(attr.Value, out numberInputs))
                NumberOfInputs = numberInputs;

            attr = xelement.Attribute(NumberOfOutputsAttributeName);
            int numberOutputs;
            // The same rule applies to the output count.
            if (attr != null && int.TryParse(attr.Value, out numberOutputs))
                NumberOfOutputs = numberOutputs;

            // Reuses the device of the diagram built in the constructor. With no "Diagram" child,
            // FirstOrDefault passes null.
            DiagramVM = new DiagramViewModel(DiagramVM.Device, xelement.Elements("Diagram").FirstOrDefault());
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            return offset - 1;    // The record is empty: there is no function byte to skip
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Consumes no bytecode, and the nested diagram is not run here.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return "false";
        }
    }
}
