/*
 * Abstract base for pulse shapers, holding a pulse length and a counter in milliseconds. CopyTo
 * passes on the pulse length only. ToBytecode writes the same layout for every subclass: two
 * arguments, a zero and two false bytes after the base record.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace Tumbleweed.FunctionalElements
{
    internal abstract class PulseShaper
        : FunctionalElement
    {
        private int pulseDurationMs;
        private int pulseDurationCounterMs;

        public int PulseDurationMs
        {
            get => pulseDurationMs;
            set
            {
                if (pulseDurationMs != value)
                {
                    pulseDurationMs = value;
                    NotifyPropertyChanged(nameof(PulseDurationMs));
                }
            }
        }

        public int PulseDurationCounterMs
        {
            get => pulseDurationCounterMs;
            set
            {
                if (pulseDurationCounterMs != value)
                {
                    pulseDurationCounterMs = value;
                    NotifyPropertyChanged(nameof(PulseDurationCounterMs));
                }
            }
        }

        protected PulseShaper(ViewModels.DiagramPulseShaperViewModel parent) :
            base(parent)
        { }

        public override void CopyTo(FunctionalElement target)
        {
            // PulseDurationCounterMs is not copied, so the copy keeps its own counter value.
            base.CopyTo(target);
            ((PulseShaper)target).PulseDurationMs = PulseDurationMs;
        }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);

            // Arguments 0 and 1 are read, so at least two must be supplied.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);

            bytecode.Add(0);
            bytecode.AddAsByte(false);
            bytecode.AddAsByte(false);
        }
    }
}
