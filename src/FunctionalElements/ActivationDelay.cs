/*
 * ActivationDelay is a Delay that changes only its identity: it hides the base library name,
 * dialog title and help topic with its own and reports the ActivationDelay function ID.
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class ActivationDelay
        : Delay
    {
        public static new string TypeNameForLibrary => "Задержка срабатывания";
        public static new string TypeNameForPropertiesDialogTitle => "Задержка срабатывания";

        public static new string HelpTopic => "zaderzhka_srabatyvaniya.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.ActivationDelay;

        public ActivationDelay(ViewModels.DiagramActivationDelayViewModel parent) :
            base(parent)
        { }
    }
}
