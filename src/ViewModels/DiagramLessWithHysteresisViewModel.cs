/*
 * Comparator whose output is true only when y exceeds x by more than the hysteresis value, the
 * mirror image of the greater-than block.
 */
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramLessWithHysteresisViewModel : DiagramComparisonElementWithHysteresisViewModel
    {
        const string ItemName = "LessWithHysteresis";

        public DiagramLessWithHysteresisViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            NumberOfInputs = (int)InputIdx.IIDX_NUMBER_OF_INPUTS;
            MaxNumberOfInputs = NumberOfInputs;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        protected override bool DoOperation(float leftOperand, float rightOperand, float hysteresisValue)
        {
            // Example: x = 5, y = 8 and hysteresis 2 give 3 > 2, which is true. At y = 7 the
            // result is 2 > 2, which is false.
            return (rightOperand - leftOperand) > hysteresisValue;
        }
    }
}
