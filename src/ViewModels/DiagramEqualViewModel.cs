namespace Tumbleweed.ViewModels
{
    using System.Xml.Linq;

    /// <summary>
    /// View Model of DiagramEqual
    /// </summary>
    internal sealed class DiagramEqualViewModel : DiagramComparisonElementViewModel
    {
        /// <summary>
        /// The element name is the tag this block is saved under, so renaming it changes the saved
        /// XML.
        /// </summary>
        private const string ItemName = "Equal";

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramEqualViewModel"/> class
        /// </summary>
        /// <param name="parentDiagram">The parent diagram</param>
        public DiagramEqualViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
        }

        /// <summary>
        /// Parses the current element in a XElement
        /// </summary>
        /// <returns>Output <see cref="XElement"/></returns>
        public override XElement ToXElement()
        {
            XElement element = new XElement(DiagramEqualViewModel.ItemName);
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
            return leftOperand == rightOperand;
        }
    }
}
