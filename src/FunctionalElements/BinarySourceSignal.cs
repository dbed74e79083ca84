using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Discrete input signal; SourceSignal supplies the signal ID lookup and bytecode, this class
    /// adds the default value.
    /// </summary>
    internal sealed class BinarySourceSignal : SourceSignal
    {
        public static string TypeNameForLibrary => @"Дискретный входной сигнал";
        public static string TypeNameForPropertiesDialogTitle => @"Дискретный входной сигнал";
        public static string HelpTopic => @"diskretnyj_vkhodnoj_signal.htm";

        /// <summary>
        /// Selects the controller function for a binary input.
        /// </summary>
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
