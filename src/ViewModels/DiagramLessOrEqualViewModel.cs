namespace Tumbleweed.ViewModels
{
    using System.Xml.Linq;
    using Helpers;

    /// <summary>
    /// View Model of DiagramLessOrEqual
    /// </summary>
    internal sealed class DiagramLessOrEqualViewModel : DiagramComparisonElementViewModel
    {
        /// <summary>
        /// The element name is the tag this block is saved under, so renaming it changes the saved
        /// XML.
        /// </summary>
        private const string ItemName = "LessOrEqual";

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramLessOrEqualViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramLessOrEqualViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            XElement element = new XElement(DiagramLessOrEqualViewModel.ItemName);
            return base.ToXElement(element);
        }

        /// <summary>
        /// Does comparison operation
        /// </summary>
        /// <param name="leftOperand">Left most operator</param>
        /// <param name="rightOperand">Right most operator</param>
        /// <returns>Comparison result</returns>
        protected override bool DoOperation(float leftOperand, float rightOperand)
        {
            // Equal inputs give true; with 2.0 and 3.0 the result is true.
            return leftOperand <= rightOperand;
        }
    }
}
