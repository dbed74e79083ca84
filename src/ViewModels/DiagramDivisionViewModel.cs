/*
 * Names the Division block in saved XML and supplies its operation; the base class reads two
 * arguments from the bytecode and stores the quotient.
 */
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Division: the first input divided by the second.
    /// </summary>
    internal sealed class DiagramDivisionViewModel : DiagramAlgebraicElementViewModel
    {
        private const string ItemName = "Division";

        public DiagramDivisionViewModel(DiagramViewModel parentDiagram)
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
            // Float division: a zero divisor yields infinity or NaN, not an exception.
            return arguments[0] / arguments[1];
        }
    }
}
