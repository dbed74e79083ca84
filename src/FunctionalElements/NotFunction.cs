/*
 * Inverter element: a LogicElement shown with the symbol "1" and an inverted output from the
 * start.
 */
using System.Collections.Generic;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class NotFunction
        : LogicElement
    {
        public static string TypeNameForLibrary => "НЕ";
        public static string TypeNameForPropertiesDialogTitle => "НЕ";

        public static string HelpTopic => "ehlement__ne_.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.Not;

        public NotFunction(ViewModels.DiagramNotFunctionViewModel parent) :
            base(parent)
        {
            FunctionSymbol = "1";
            IsInverseOutput = true;
        }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);

            // Only the first argument is taken, so the list must hold at least one; a zero byte
            // follows it.
            bytecode.Add(functionArguments[0]);
            bytecode.Add((byte)0);
        }
    }
}
