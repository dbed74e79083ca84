/*
 * Shared base for diagram blocks that take no inputs and drive one output. It fixes the connector
 * counts, the width and the hidden name. It sizes the block from whichever connector count is
 * larger, and leaves data type, XML and bytecode handling to subclasses.
 */
namespace Tumbleweed.ViewModels
{
    using System;
    using System.Windows;
    using FunctionalElements;

    /// <summary>
    /// View Model of DiagramVariableValue
    /// </summary>
    internal abstract class DiagramVariableValueViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramVariableValueViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramVariableValueViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            this.NumberOfInputs = 0;
            this.NumberOfOutputs = 1;
            this.Width = 125.0;
            this.NameVisibility = Visibility.Hidden;
            // Setting the maximum and minimum both to 0 keeps the input count locked at none.
            this.MaxNumberOfInputs = 0;
            this.MinNumberOfInputs = 0;
        }

        /// <inheritdoc/>
        public override double InputConnectorOffset
        {
            get
            {
                return 37.5;
            }
        }

        /// <inheritdoc/>
        public override double OutputConnectorOffset
        {
            get
            {
                return 37.5;
            }
        }

        /// <inheritdoc/>
        protected override double CalculateHeight()
        {
            // The taller of the two connector columns plus one row, at 25 each. With 0 inputs and
            // 1 output: (1 + 1) * 25 = 50.
            return (Math.Max(this.NumberOfInputs, this.NumberOfOutputs) + 1) * 25.0;
        }
    }
}
