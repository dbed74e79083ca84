/*
 * Logic AND gate item. It saves and loads its input count as an XML attribute alongside the base
 * item data, and computes its result as the conjunction of its inputs.
 */
using System.Linq;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    internal sealed class DiagramAndGateViewModel : DiagramLogicGateViewModel
    {
        private const string ItemName = "AndGate";
        private const string NumberOfInputsAttributeName = "NumberOfInputs";

        public DiagramAndGateViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram) { }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attribute;

            attribute = xelement.Attribute(NumberOfInputsAttributeName);
            int numberOfInputs;
            // A missing or non-integer NumberOfInputs attribute keeps the current input count.
            if (attribute != null && int.TryParse(attribute.Value, out numberOfInputs))
            {
                NumberOfInputs = numberOfInputs;
            }
        }

        public override XElement ToXElement()
        {
            var itemElement = new XElement(ItemName);

            itemElement.SetAttributeValue(NumberOfInputsAttributeName, NumberOfInputs.ToString());

            return base.ToXElement(itemElement);
        }

        /// <summary>
        /// The fold starts from true, so an empty argument array gives true; for example [true,
        /// false, true] gives false.
        /// </summary>
        protected override bool DoOperation(bool[] arguments)
        {
            // return true if all arguments are true
            return arguments.Aggregate(true, (result, next) => result &= next);
        }
    }
}
