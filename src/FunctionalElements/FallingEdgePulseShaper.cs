/*
 * Falling-edge pulse shaper block: a PulseShaper subclass that supplies only its library name,
 * dialog title, help page and function ID. All stored settings and record writing are inherited
 * from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class FallingEdgePulseShaper : PulseShaper
    {
        public static string TypeNameForLibrary
        {
            get { return "Формирователь импульса с запуском по спаду"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Формирователь импульса с запуском по спаду"; }
        }

        public static string HelpTopic { get { return "formirovatel_impulsa_s_zapuskom_po_spadu.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.FallingEdgePulseShaper; }
        }

        public FallingEdgePulseShaper(DiagramFallingEdgePulseShaperViewModel parent) : base(parent)
        {
        }
    }
}
