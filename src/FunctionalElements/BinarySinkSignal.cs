/*
 * A binary output signal that takes all saving, loading and bytecode from SinkSignal and adds only
 * its names, help topic and function ID; its config signal ID keeps bit 0 clear.
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class BinarySinkSignal
        : SinkSignal
    {
        public static string TypeNameForLibrary => "Дискретный выходной сигнал";
        public static string TypeNameForPropertiesDialogTitle => "Дискретный выходной сигнал";

        public static string HelpTopic => "diskretnyj_vykhodnoj_signal.htm";

        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.BinarySinkSignal;

        public BinarySinkSignal(ViewModels.DiagramBinarySinkSignalViewModel parent) :
            base(parent)
        { }
    }
}
