/*
 * Abstract base for constant blocks: one output, no inputs, and input bounds pinned at zero so
 * none can be added. The blocks are 125 wide with the name hidden.
 */
using System;
using System.Linq;
using System.Windows;

namespace Tumbleweed.ViewModels
{
    abstract class DiagramConstantViewModel : DiagramFunctionalElementViewModel
    {
        public override double InputConnectorOffset
        {
            get { return 37.5; }
        }
        public override double OutputConnectorOffset
        {
            get { return 37.5; }
        }
        public DiagramConstantViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            NumberOfInputs = 0;
            NumberOfOutputs = 1;
            Width = 125;
            NameVisibility = Visibility.Hidden;

            MaxNumberOfInputs = 0;
            MinNumberOfInputs = 0;
        }

        protected override double CalculateHeight()
        {
            // One 25-unit row for each connector on the larger side, plus one more. With 0 inputs
            // and 1 output this gives (1 + 1) * 25 = 50.
            return (Math.Max(NumberOfInputs, NumberOfOutputs) + 1) * 25;
        }
    }
}
