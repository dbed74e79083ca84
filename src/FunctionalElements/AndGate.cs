/*
 * AND gate block: a LogicGate that adds only its names, help page, the And function ID and the "&"
 * symbol. Its record layout is the one LogicGate writes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class AndGate : LogicGate
    {
        public static string TypeNameForLibrary
        {
            get { return "И"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "И"; }
        }

        public static string HelpTopic { get { return "ehlement__i_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.And; }
        }

        public AndGate(DiagramAndGateViewModel parent) : base(parent)
        {
            FunctionSymbol = "&";
        }
    }
}
