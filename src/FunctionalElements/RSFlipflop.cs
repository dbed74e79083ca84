/*
 * RS flip-flop on Flipflop whose bytecode record holds the base record, the two arguments and
 * InitialState as one byte.
 */
using System.Collections.Generic;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class RSFlipflop
        : Flipflop
    {
        public static new string TypeNameForLibrary => "RS-триггер";
        public static new string TypeNameForPropertiesDialogTitle => "RS-триггер";

        public static new string HelpTopic => "rs_trigger.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.RSFlipflop;

        public RSFlipflop(ViewModels.DiagramRSFlipflopViewModel parent) : base(parent) { }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);

            // At least two arguments must be given, and the order here fixes the byte layout.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);

            bytecode.AddAsByte(InitialState);
        }
    }
}
