/*
 * OR gate built on LogicGate; it adds its names, help topic and the Or function ID and sets the
 * display symbol to "1".
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class OrGate
        : LogicGate
    {
        public static string TypeNameForLibrary => "ИЛИ";
        public static string TypeNameForPropertiesDialogTitle => "ИЛИ";

        public static string HelpTopic => "ehlement__ili_.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.Or;

        public OrGate(ViewModels.DiagramOrGateViewModel parent) :
            base(parent)
        {
            FunctionSymbol = "1";
        }
    }
}
