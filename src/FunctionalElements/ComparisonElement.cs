/*
 * Abstract base for two-operand comparison blocks, whose subclasses set FunctionID. The shared
 * bytecode is the common header, then the first two arguments in order, then one false byte for
 * the result, so functionArguments needs at least two entries.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class ComparisonElement : FunctionalElement
    {
        /// <summary>
        /// The symbol shown for the comparison. It starts as an empty string, and its setter raises
        /// only the changed notification, not the entity's changing one.
        /// </summary>
        public string FunctionSymbol
        {
            get
            {
                return _functionSymbol;
            }
            set
            {
                if (_functionSymbol != value)
                {
                    _functionSymbol = value;
                    NotifyPropertyChanged("FunctionSymbol");
                }
            }
        }

        private string _functionSymbol = string.Empty;

        protected ComparisonElement(DiagramComparisonElementViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);
            bytecode.AddAsByte(false); // Результат
        }
    }
}
