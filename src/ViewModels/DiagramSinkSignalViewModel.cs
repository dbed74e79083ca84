/*
 * Base for signals that consume a value: exactly one input, no outputs, and the input count pinned
 * to one by its minimum and maximum.
 */
namespace Tumbleweed.ViewModels
{
    abstract internal class DiagramSinkSignalViewModel : DiagramSignalViewModel
    {
        public DiagramSinkSignalViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
            NumberOfInputs = 1;
            NumberOfOutputs = 0;
            Width = 200;
            MaxNumberOfInputs = 1;
            MinNumberOfInputs = 1;
        }

        /// <summary>
        /// With no outputs to update, the element's device state record is skipped whole. For
        /// example, offset 30 returns 40.
        /// </summary>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += 10;

            return offset;
        }
    }
}
