/*
 * Base for arithmetic blocks. It holds the operator text that each subclass sets in its
 * constructor, and raises a change notification only when the new text differs.
 */
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class AlgebraicElement : FunctionalElement
    {
        private string functionSymbol = string.Empty;

        public string FunctionSymbol
        {
            get { return functionSymbol; }
            set
            {
                if (functionSymbol != value)
                {
                    functionSymbol = value;
                    NotifyPropertyChanged("FunctionSymbol");
                }
            }
        }

        protected AlgebraicElement(DiagramAlgebraicElementViewModel parent) : base(parent)
        {
        }
    }
}
