/*
 * Free text item that saves its text as an XML attribute on a TextBox element and restores it on
 * load.
 */
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    internal sealed class DiagramTextBoxViewModel : DiagramGraphicalElementViewModel
    {
        private const string ItemName = "TextBox";

        private const string TextAttributeName = "Text";

        private string text;
        public string Text
        {
            get { return text; }
            set
            {
                // Handlers of the changing event still see the old text, and bindings are then
                // told of the new text.
                if (text != value)
                {
                    NotifyPropertyChanging(TextAttributeName);
                    text = value;
                    NotifyPropertyChanged(TextAttributeName);
                }
            }
        }

        public DiagramTextBoxViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram) { }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attribute;

            attribute = xelement.Attribute(TextAttributeName);
            // A missing Text attribute keeps the current text.
            if (attribute != null)
            {
                Text = attribute.Value;
            }
        }

        public override XElement ToXElement()
        {
            var itemElement = new XElement(ItemName);

            // SetAttributeValue with a null value writes no attribute, so null text is saved as no
            // Text attribute and loads back as null.
            itemElement.SetAttributeValue(TextAttributeName, Text);

            return base.ToXElement(itemElement);
        }
    }
}
