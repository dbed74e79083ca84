/*
 * Analog output signal block: a sealed SinkSignal that supplies only its library name, dialog
 * title, help page and function ID. Linking, XML and bytecode all come from the base classes.
 */
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class AnalogSinkSignal : SinkSignal
    {
        public static string TypeNameForLibrary
        {
            get { return "Аналоговый выходной сигнал"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Аналоговый выходной сигнал"; }
        }

        public static string HelpTopic { get { return "analogovyj_vykhodnoj_signal.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.AnalogSinkSignal; }
        }

        public AnalogSinkSignal(DiagramAnalogSinkSignalViewModel parent) : base(parent)
        {
        }
    }
}
