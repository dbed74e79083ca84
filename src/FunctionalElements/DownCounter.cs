/*
 * A down-counter block: after the common header it writes three arguments, a zero result slot and
 * two false flag bytes.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class DownCounter : FunctionalElement
    {
        public static string TypeNameForLibrary => @"Счётчик вниз";
        public static string TypeNameForPropertiesDialogTitle => @"Счётчик вниз";
        public static string HelpTopic => @"schyetchik_vniz.htm";

        public override FunctionID FunctionID => FunctionID.DownCounter;

        public DownCounter(DiagramDownCounterViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            // Arguments 1 and 2 are written swapped, giving the order 0, 2, 1, and at least three
            // entries are needed. UpCounter emits the same layout.
            bytecode.Add(functionArguments[2]);
            bytecode.Add(functionArguments[1]);
            bytecode.Add(0); // результат
            bytecode.AddAsByte(false); // > 1
            bytecode.AddAsByte(false); // > 2
        }
    }
}
