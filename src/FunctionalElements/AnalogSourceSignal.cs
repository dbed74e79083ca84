/*
 * Analog input signal block. Its record is the SourceSignal part followed by a calibration factor,
 * written as the constant 0.0 rather than from any stored property. The library name and dialog
 * title are the same text.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class AnalogSourceSignal : SourceSignal
    {
        public static string TypeNameForLibrary
        {
            get { return "Аналоговый входной сигнал"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Аналоговый входной сигнал"; }
        }

        public static string HelpTopic { get { return "analogovyj_vkhodnoj_signal.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.AnalogSourceSignal; }
        }

        public AnalogSourceSignal(DiagramAnalogSourceSignalViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);                               //в т.ч. добавляется InputAddress
            // The factor is appended only after the base call returns, so it always follows the
            // base fields in the record.
            bytecode.Add(0.0F);                                                            //CalibrationFactor
        }
    }
}
