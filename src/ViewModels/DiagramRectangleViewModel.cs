/*
 * Rectangle shape item whose saved XML element is named Rectangle; all its other state, saving and
 * loading come from its graphical base.
 */
using System.Windows;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    internal sealed class DiagramRectangleViewModel : DiagramGraphicalElementViewModel
    {
        private const string ItemName = "Rectangle";

        public DiagramRectangleViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram) { }

        public override XElement ToXElement()
        {
            var itemElement = new XElement(ItemName);
            return base.ToXElement(itemElement);
        }
    }
}
