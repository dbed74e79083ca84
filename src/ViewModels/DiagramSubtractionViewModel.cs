/*
 * Subtraction block, saved under the Subtraction element name.
 */
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Subtraction: the first input minus the second.
    /// </summary>
    internal sealed class DiagramSubtractionViewModel : DiagramAlgebraicElementViewModel
    {
        private const string ItemName = "Subtraction";

        public DiagramSubtractionViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        protected override float DoOperation(float[] arguments)
        {
            // Order matters: inputs 5 and 2 give 3, and swapped they give -3. At least two
            // arguments are needed, and any further ones are ignored.
            return arguments[0] - arguments[1];
        }
    }
}
