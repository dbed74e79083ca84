/*
 * A Switch for the normally closed case that adds only its library name, the short dialog title
 * НЗ, its help topic and the NCSwitch function ID.
 */
namespace Tumbleweed.FunctionalElements
{
    internal sealed class NCSwitch
        : Switch
    {
        public static string TypeNameForLibrary => "Нормально замкнутый включатель";
        public static string TypeNameForPropertiesDialogTitle => "НЗ";

        public static string HelpTopic => "normalno_zamknutyj_vyklyuchatel.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.NCSwitch;

        public NCSwitch(ViewModels.DiagramNCSwitchViewModel parent) : base(parent) { }
    }
}
