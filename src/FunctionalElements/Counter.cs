/*
 * A counter block that emits the common header, six input arguments, a zero result slot and four
 * false flag bytes.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Counter : FunctionalElement
    {
        public static string TypeNameForLibrary => @"Счётчик";
        public static string TypeNameForPropertiesDialogTitle => @"Счётчик";
        public static string HelpTopic => @"schyetchik.htm";

        public override FunctionID FunctionID => FunctionID.Counter;

        public Counter(DiagramCounterViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);
            bytecode.Add(functionArguments[2]);
            // Arguments 3 and 4 are written swapped, so the emitted order is 0, 1, 2, 4, 3, 5 and
            // the input at index 4 lands in the fourth slot. functionArguments needs at least six
            // entries.
            bytecode.Add(functionArguments[4]);
            bytecode.Add(functionArguments[3]);
            bytecode.Add(functionArguments[5]);
            bytecode.Add(0); // результат
            bytecode.AddAsByte(false); // > 1
            bytecode.AddAsByte(false); // > 2
            bytecode.AddAsByte(false); // > 3
            bytecode.AddAsByte(false); // > 4
        }
    }
}
