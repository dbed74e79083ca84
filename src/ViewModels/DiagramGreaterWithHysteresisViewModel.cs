/*
 * Comparator whose output is true only when x exceeds y by more than the hysteresis value.
 * Bytecode reading, output state and connector types come from the hysteresis comparison base.
 */
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramGreaterWithHysteresisViewModel : DiagramComparisonElementWithHysteresisViewModel
    {
        protected override bool DoOperation(float leftOperand, float rightOperand, float hysteresisValue)
        {
            // Example: x = 10, y = 8 and hysteresis 1 give 2 > 1, which is true. With hysteresis 2
            // the strict comparison gives false.
            return (leftOperand - rightOperand) > hysteresisValue;
        }

        const string ItemName = "GreaterWithHysteresis";

        public DiagramGreaterWithHysteresisViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }
    }
}
