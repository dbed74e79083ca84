/*
 * Base for signals that supply a value: one output, no inputs, and both input-count limits set to
 * zero so no inputs can be added.
 */
namespace Tumbleweed.ViewModels
{
    abstract internal class DiagramSourceSignalViewModel : DiagramSignalViewModel
    {
        public DiagramSourceSignalViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
            NumberOfInputs = 0;
            NumberOfOutputs = 1;
            Width = 200;
            MaxNumberOfInputs = 0;
            MinNumberOfInputs = 0;
        }
    }
}
