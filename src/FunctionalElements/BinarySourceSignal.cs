using System.Collections.Generic;
using Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class BinarySourceSignal : SourceSignal
    {
        public static string TypeNameForLibrary => @"Дискретный входной сигнал";
        public static string TypeNameForPropertiesDialogTitle => @"Дискретный входной сигнал";
        public static string HelpTopic => @"diskretnyj_vkhodnoj_signal.htm";

        public override FunctionID FunctionID => FunctionID.BinarySourceSignal;

        public BinarySourceSignal(DiagramBinarySourceSignalViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // The signal reads as false until the device supplies an input.
            bytecode.AddAsByte(false); // Значение по умолчанию
        }
    }
}
