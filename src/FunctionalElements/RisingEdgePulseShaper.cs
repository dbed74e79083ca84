/*
 * Rising-edge pulse shaper that keeps all the PulseShaper behaviour, including its bytecode
 * layout, and changes only the names, help topic and function ID.
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class RisingEdgePulseShaper
        : PulseShaper
    {
        public static new string TypeNameForLibrary => "Формирователь импульса с запуском по фронту";
        public static new string TypeNameForPropertiesDialogTitle => "Формирователь импульса с запуском по фронту";

        public static new string HelpTopic => "formirovatel_impulsa_s_zapuskom_po_frontu.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.RisingEdgePulseShaper;

        public RisingEdgePulseShaper(ViewModels.DiagramRisingEdgePulseShaperViewModel parent) : base(parent) { }
    }
}
