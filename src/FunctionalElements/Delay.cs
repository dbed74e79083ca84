/*
 * Shared base for delay blocks such as ReleaseDelay. It stores a configured delay and a running
 * counter, both in milliseconds, and both raise change notifications. It writes a fixed record:
 * two input references, a cycle count of 0 and a mode byte.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    abstract internal class Delay : FunctionalElement
    {
        private int delayValueMs;

        public int DelayValueMs
        {
            get { return delayValueMs; }
            set
            {
                if (delayValueMs != value)
                {
                    delayValueMs = value;
                    NotifyPropertyChanged("DelayValueMs");
                }
            }
        }

        /// <summary>
        /// This class saves neither millisecond value to XML, and neither goes into the bytecode.
        /// </summary>
        private int delayCounterMs;

        public int DelayCounterMs
        {
            get { return delayCounterMs; }
            set
            {
                if (delayCounterMs != value)
                {
                    delayCounterMs = value;
                    NotifyPropertyChanged("DelayCounterMs");
                }
            }
        }

        public Delay(DiagramDelayViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // Only indices 0 and 1 are read, so the list must hold at least two arguments or the
            // indexer throws.
            bytecode.Add(functionArguments[0]);           //InputIndex
            bytecode.Add(functionArguments[1]);           //InputNeedNotInverseElementIndex
            bytecode.Add(0);                               //MaxDelayCounterInCycles
            bytecode.AddAsByte(false);                     //Mode (передние и задние фронты)
        }
    }
}
