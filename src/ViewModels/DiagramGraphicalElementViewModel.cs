/*
 * Base for diagram elements that have a size, such as rectangles and text boxes. It stores Width
 * and Height as XML attributes on top of the base entity serialization. Reading calls the base
 * first and then applies whichever size attributes parse. Writing sets the size attributes, then
 * the element's own Attributes, then hands the element to the base.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    abstract internal class DiagramGraphicalElementViewModel : DiagramEntityViewModel
    {
        const string WidthAttributeName = "Width";
        const string HeightAttributeName = "Height";

        public readonly double MinWidth = 10.0;
        public readonly double MinHeight = 10.0;

        public DiagramGraphicalElementViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
            // A new element has zero size until FromXElement or the code that creates it sets one.
            Width = 0;
            Height = 0;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            var attribute = xelement.Attribute(WidthAttributeName);
            double val;
            // A missing or unparsable attribute leaves the current size unchanged. Sizes are written
            // in the current culture's format and read with either decimal separator.
            if (attribute != null && Double.TryParse(Utils.ReplaceNumberDecimalSeparator(attribute.Value, CultureInfo.CurrentCulture), out val))
            {
                Width = val;
            }
            attribute = xelement.Attribute(HeightAttributeName);
            // val is reused here. A failed width parse leaves Width untouched and does not affect
            // the height.
            if (attribute != null && Double.TryParse(Utils.ReplaceNumberDecimalSeparator(attribute.Value, CultureInfo.CurrentCulture), out val))
            {
                Height = val;
            }
        }

        public static DiagramGraphicalElementViewModel CreateRectangle(DiagramViewModel parentDiagram)
        {
            // Creates the entity registered as "Rectangle". The as-cast yields null if the created
            // entity is not a DiagramGraphicalElementViewModel.
            return DiagramEntityViewModel.Create("Rectangle", parentDiagram) as DiagramGraphicalElementViewModel;
        }

        public static DiagramGraphicalElementViewModel CreateTextBox(DiagramViewModel parentDiagram)
        {
            // The same pattern under the "TextBox" key, with the same null result on a type
            // mismatch.
            return DiagramEntityViewModel.Create("TextBox", parentDiagram) as DiagramGraphicalElementViewModel;
        }
        protected override XElement ToXElement(XElement xelement)
        {
            // SetAttributeValue replaces any attribute of the same name already on xelement. The
            // size goes first, so the element's Attributes and the base class add their parts to
            // an element that already holds it.
            xelement.SetAttributeValue(WidthAttributeName, Width.ToString());
            xelement.SetAttributeValue(HeightAttributeName, Height.ToString());

            Attributes.ToXElement(xelement);

            return base.ToXElement(xelement);
        }
    }
}
