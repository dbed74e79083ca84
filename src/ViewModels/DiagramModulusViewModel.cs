/*
 * Absolute-value block with a single input, saved under the Modulus element name.
 */
using System;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Modulus (absolute value) of its single input.
    /// </summary>
    internal sealed class DiagramModulusViewModel : DiagramAlgebraicElementViewModel
    {
        private const string ItemName = "Modulus";

        public DiagramModulusViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            // Current, maximum and minimum input counts are all 1, so arguments[0] in DoOperation
            // is the only value.
            NumberOfInputs = 1;
            MaxNumberOfInputs = 1;
            MinNumberOfInputs = 1;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        protected override float DoOperation(float[] arguments)
        {
            // -3.5 gives 3.5, and NaN stays NaN.
            return Math.Abs(arguments[0]);
        }
    }
}
