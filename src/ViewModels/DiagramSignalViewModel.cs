/*
 * Common base of diagram signal elements, giving them a default width before the subclass
 * constructors reshape them.
 */
namespace Tumbleweed.ViewModels
{
    abstract internal class DiagramSignalViewModel : DiagramFunctionalElementViewModel
    {
        public DiagramSignalViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
            // Both subclasses widen this to 200.
            Width = 125;
        }
    }
}
