namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Discrete input signal; SourceSignal supplies the signal ID lookup and bytecode.
    /// </summary>
    internal sealed class BinarySourceSignal
        : SourceSignal
    {
        public static string TypeNameForLibrary => "Дискретный входной сигнал";
        public static string TypeNameForPropertiesDialogTitle => "Дискретный входной сигнал";

        public static string HelpTopic => "diskretnyj_vkhodnoj_signal.htm";

        /// <summary>
        /// This ID is the only difference from the other source signals.
        /// </summary>
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.BinarySourceSignal;

        public BinarySourceSignal(ViewModels.DiagramBinarySourceSignalViewModel parent) :
            base(parent)
        { }
    }
}
