/*
 * Shared base for diagram blocks that take one input and drive no output. It fixes the connector
 * counts, the width and the hidden name. When output states are read, it skips a fixed span of the
 * byte array. Its height follows from the larger connector count.
 */
namespace Tumbleweed.ViewModels
{
    using System;
    using System.Windows;
    using FunctionalElements;

    /// <summary>
    /// View Model of DiagramVariable
    /// </summary>
    internal abstract class DiagramVariableViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramVariableViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramVariableViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            this.NumberOfInputs = 1;
            this.NumberOfOutputs = 0;
            this.Width = 125.0;
            this.NameVisibility = Visibility.Hidden;
            // Setting the maximum and minimum both to 1 keeps the block at exactly one input.
            this.MaxNumberOfInputs = 1;
            this.MinNumberOfInputs = 1;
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
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // With no outputs to set, no bytes are read. The offset only moves past sizeof(ulong),
            // which is 8 bytes, so the caller resumes at the next element's data.
            offset += sizeof(ulong);
            return offset;
        }

        /// <inheritdoc/>
        protected override double CalculateHeight()
        {
            // With 1 input and 0 outputs: (1 + 1) * 25 = 50.
            return (Math.Max(this.NumberOfInputs, this.NumberOfOutputs) + 1) * 25.0;
        }
    }
}
