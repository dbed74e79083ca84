/*
 * Defines greater-than and less-than comparison elements with absolute hysteresis. They share one
 * compilation routine and differ only in their bytecode function ID and the operator symbol shown
 * for them. Each constructor fixes the symbol, and because the field starts empty, that assignment
 * always raises a change notification. Compilation writes the base element's data, three of the
 * caller's arguments in a reordered sequence, and a trailing false byte.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Базовый класс для функциональных элементов "Больше/Меньше с абсолютным гистерезисом"
    /// </summary>
    internal abstract class ComparisonElementWithHysteresis : FunctionalElement
    {
        string _functionSymbol = string.Empty;

        public string FunctionSymbol
        {
            get => _functionSymbol;
            set
            {
                // Unlike the clock's time, a symbol change raises only the changed notification,
                // with no changing call on the diagram entity.
                if (_functionSymbol != value)
                {
                    _functionSymbol = value;
                    NotifyPropertyChanged(nameof(FunctionSymbol));
                }
            }
        }


        protected ComparisonElementWithHysteresis(DiagramComparisonElementWithHysteresisViewModel parent) : base(parent) { }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // Needs at least three arguments. The order is first, third, second: for arguments [x,
            // y, z] the bytecode receives x, z, y, then a false flag byte.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[2]);
            bytecode.Add(functionArguments[1]);
            bytecode.AddAsByte(false);
        }
    }

    /// <summary>
    /// Функция "Больше с абсолютным гистерезисом"
    /// </summary>
    internal sealed class GreaterWithHysteresis : ComparisonElementWithHysteresis
    {
        public static string TypeNameForLibrary => "Больше с абсолютным гистерезисом";

        public static string TypeNameForPropertiesDialogTitle => TypeNameForLibrary;

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.GreaterWithHysteresis;

        public GreaterWithHysteresis(DiagramGreaterWithHysteresisViewModel parent) : base(parent)
        {
            FunctionSymbol = ">";
        }
    }

    /// <summary>
    /// Функция "Меньше с абсолютным гистерезисом"
    /// </summary>
    internal sealed class LessWithHysteresis : ComparisonElementWithHysteresis
    {
        public static string TypeNameForLibrary => "Меньше с абсолютным гистерезисом";

        public static string TypeNameForPropertiesDialogTitle => TypeNameForLibrary;

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.LessWithHysteresis;

        public LessWithHysteresis(DiagramLessWithHysteresisViewModel parent) : base(parent)
        {
            FunctionSymbol = "<";
        }
    }
}
