/*
 * Reads a float variable on the diagram; linking, XML storage and bytecode come from
 * VariableValue, and this class adds only its names, help topic and FunctionID.
 */
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class RealVariableValue : VariableValue
    {
        public static string TypeNameForLibrary => @"Значение переменной типа float";
        public static string TypeNameForPropertiesDialogTitle => @"Значение переменной типа float";
        public static string HelpTopic => @"znachenie_peremennoj_tipa_float.htm";

        public override FunctionID FunctionID => FunctionID.RealVariableValue;

        public RealVariableValue(DiagramRealVariableValueViewModel parent) : base(parent)
        {
        }
    }
}
