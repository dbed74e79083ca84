/*
 * RS flip-flop variant that reports the RSFlipflopNonVolatile function ID and writes a slightly
 * longer bytecode record.
 */
using System.Collections.Generic;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class RSMFlipflop
        : Flipflop
    {
        public static new string TypeNameForLibrary => "RS-триггер с памятью";
        public static new string TypeNameForPropertiesDialogTitle => "RS-триггер с памятью";

        public static new string HelpTopic => "rs_trigger_s_pamyatyu.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.RSFlipflopNonVolatile;

        public RSMFlipflop(ViewModels.DiagramRSMFlipflopViewModel parent) : base(parent) { }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);

            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);

            // Unlike RSFlipflop, this record has a uint zero between the two arguments and the
            // initial state byte, so the two records differ in length.
            bytecode.Add(0U);

            bytecode.AddAsByte(InitialState);
        }
    }
}
