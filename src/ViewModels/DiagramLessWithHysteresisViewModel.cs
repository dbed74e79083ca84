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
            // Repeats what the base constructor already sets.
            NumberOfInputs = (int)InputIdx.IIDX_NUMBER_OF_INPUTS;
            MaxNumberOfInputs = NumberOfInputs;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        /// <summary>
        /// Overrides the base Execute with no reads or writes, so this element's output never
        /// changes in simulation and the offset does not move.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            return offset;
        }

        protected override bool DoOperation(float leftOperand, float rightOperand, float hysteresisValue)
        {
            // Mirror of the greater comparator. With x = 5, y = 8 and hysteresis 2, the difference
            // 3 > 2 gives true.
            return (rightOperand - leftOperand) > hysteresisValue;
        }
    }
}
