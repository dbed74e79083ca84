/*
 * A Switch for the normally open case that adds only its library name, the short dialog title НО,
 * its help topic and the NOSwitch function ID.
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class NOSwitch
        : Switch
    {
        public static string TypeNameForLibrary => "Нормально разомкнутый включатель";
        public static string TypeNameForPropertiesDialogTitle => "НО";

        public static string HelpTopic => "normalno_razomknutyj_vyklyuchatel.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.NOSwitch;

        public NOSwitch(ViewModels.DiagramNOSwitchViewModel parent) : base(parent) { }
    }
}
