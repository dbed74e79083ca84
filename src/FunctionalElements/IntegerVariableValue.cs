/*
 * Reads an int variable on the diagram; linking, XML storage and bytecode come from VariableValue,
 * and this class adds only its names, help topic and FunctionID.
 */
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class IntegerVariableValue : VariableValue
    {
        public static string TypeNameForLibrary => @"Значение переменной типа int";
        public static string TypeNameForPropertiesDialogTitle => @"Значение переменной типа int";
        public static string HelpTopic => @"znachenie_peremennoj_tipa_int.htm";

        public override FunctionID FunctionID => FunctionID.IntegerVariableValue;

        public IntegerVariableValue(DiagramIntegerVariableValueViewModel parent) : base(parent)
        {
        }
    }
}
