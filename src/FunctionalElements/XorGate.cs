/*
 * Exclusive-OR gate on LogicGate; it adds its names, help topic and the Xor function ID and shows
 * the symbol "=1" instead of the "1" used by the OR gate.
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class XorGate
        : LogicGate
    {
        public static string TypeNameForLibrary => "Исключающее ИЛИ";
        public static string TypeNameForPropertiesDialogTitle => "Исключающее ИЛИ";

        public static string HelpTopic => "ehlement__isklyuchayushchee_ili_.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.Xor;

        public XorGate(ViewModels.DiagramXorGateViewModel parent) :
            base(parent)
        {
            FunctionSymbol = "=1";
        }
    }
}
