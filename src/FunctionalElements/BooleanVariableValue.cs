/*
 * Reads a bool variable on the diagram; the link to the Variable, the XML storage of its Id and
 * the bytecode all come from VariableValue, and this class adds only its names, help topic and
 * FunctionID.
 */
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class BooleanVariableValue : VariableValue
    {
        public static string TypeNameForLibrary => @"Значение переменной типа bool";
        public static string TypeNameForPropertiesDialogTitle => @"Значение переменной типа bool";
        public static string HelpTopic => @"znachenie_peremennoj_tipa_bool.htm";

        public override FunctionID FunctionID => FunctionID.BooleanVariableValue;

        public BooleanVariableValue(DiagramBooleanVariableValueViewModel parent) : base(parent)
        {
        }
    }
}
