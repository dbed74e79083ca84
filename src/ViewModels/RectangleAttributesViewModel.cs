/*
 * Attribute view model for a diagram rectangle. It hands its parent to the base class and adds a
 * static dialog title.
 */
namespace Tumbleweed.ViewModels
{
  internal sealed class RectangleAttributesViewModel : GraphicalElementAttributesViewModel
    {
        public static string TypeNameForPropertiesDialogTitle
        {
            get
            {
                return "Рамка";
            }
        }

        public RectangleAttributesViewModel(DiagramRectangleViewModel parent) : base(parent) { }
    }
}
