/*
 * A stopwatch block with an editable Milliseconds integer. ToBytecode writes the common header,
 * the first two function arguments in order and a zero result slot.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Stopwatch : FunctionalElement
    {
        /// <summary>
        /// Starts at 0. The setter accepts any int, including negative values, and raises only the
        /// changed notification.
        /// </summary>
        private int milliseconds;

        public static string TypeNameForLibrary => @"Секундомер";
        public static string TypeNameForPropertiesDialogTitle => @"Секундомер";
        public static string HelpTopic => @"sekundomer.htm";

        public int Milliseconds
        {
            get
            {
                return milliseconds;
            }
            set
            {
                if (milliseconds != value)
                {
                    milliseconds = value;
                    NotifyPropertyChanged("Milliseconds");
                }
            }
        }

        public override FunctionID FunctionID => FunctionID.Stopwatch;

        public Stopwatch(DiagramStopwatchViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);
            // functionArguments needs at least two entries, and the result slot after them is a
            // zero placeholder.
            bytecode.Add(0); // результат
        }
    }
}
