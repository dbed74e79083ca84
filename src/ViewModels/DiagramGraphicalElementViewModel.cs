using System;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Base for non-functional shapes such as rectangles and text boxes that carry only size and
    /// attributes.
    /// </summary>
    abstract internal class DiagramGraphicalElementViewModel : DiagramEntityViewModel
    {
        const string WidthAttributeName = "Width";
        const string HeightAttributeName = "Height";

        public readonly double MinWidth = 10.0;
        public readonly double MinHeight = 10.0;

        public DiagramGraphicalElementViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
            // Stays zero unless FromXElement finds a parsable value.
            Width = 0;
            Height = 0;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            var attribute = xelement.Attribute(WidthAttributeName);
            double val;
            // A missing or unparsable attribute leaves the current size unchanged. Writing and
            // reading both use the current culture's number format.
            if (attribute != null && Double.TryParse(attribute.Value, out val))
            {
                Width = val;
            }
            attribute = xelement.Attribute(HeightAttributeName);
            if (attribute != null && Double.TryParse(attribute.Value, out val))
            {
                Height = val;
            }
        }

        public static DiagramGraphicalElementViewModel CreateRectangle(DiagramViewModel parentDiagram)
        {
            // Returns null if the created entity is not a graphical element.
            return DiagramEntityViewModel.Create("Rectangle", parentDiagram) as DiagramGraphicalElementViewModel;
        }

        public static DiagramGraphicalElementViewModel CreateTextBox(DiagramViewModel parentDiagram)
        {
            return DiagramEntityViewModel.Create("TextBox", parentDiagram) as DiagramGraphicalElementViewModel;
        }
        protected override XElement ToXElement(XElement xelement)
        {
            xelement.SetAttributeValue(WidthAttributeName, Width.ToString());
            xelement.SetAttributeValue(HeightAttributeName, Height.ToString());

            Attributes.ToXElement(xelement);

            return base.ToXElement(xelement);
        }
    }
}
