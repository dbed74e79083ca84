/*
 * Release delay block: a Delay subclass that supplies only its library name, dialog title, help
 * page and function ID. Its millisecond settings and record layout come from Delay.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class ReleaseDelay : Delay
    {
        public static string TypeNameForLibrary
        {
            get { return "Задержка возврата"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Задержка возврата"; }
        }

        public static string HelpTopic { get { return "zaderzhka_vozvrata.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.ReleaseDelay; }
        }

        public ReleaseDelay(DiagramReleaseDelayViewModel parent) : base(parent)
        {
        }
    }
}
