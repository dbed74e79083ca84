/*
 * Pulse generator element with two durations in milliseconds and a counter. Each is a property
 * that notifies only when its value changes and sends no changing notice first. Its bytecode
 * record follows the base record with two arguments and two fixed values.
 */
using System.Collections.Generic;
using Tumbleweed.ViewModels;
using Tumbleweed.Extensions;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class PulseGenerator
        : FunctionalElement
    {
        private int durationOfOneMs;
        private int durationOfZeroMs;
        private int pulseDurationCounterMs;
        public static string TypeNameForLibrary => "Генератор импульсов";
        public static string TypeNameForPropertiesDialogTitle => "Генератор импульсов";

        public static string HelpTopic => "generator_impulsov.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.PulseGenerator;
        public int DurationOfOneMs
        {
            get => durationOfOneMs;
            set
            {
                if (durationOfOneMs != value)
                {
                    durationOfOneMs = value;
                    NotifyPropertyChanged(nameof(DurationOfOneMs));
                }
            }
        }

        public int DurationOfZeroMs
        {
            get => durationOfZeroMs;
            set
            {
                if (durationOfZeroMs != value)
                {
                    durationOfZeroMs = value;
                    NotifyPropertyChanged(nameof(DurationOfZeroMs));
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

        public PulseGenerator(DiagramPulseGeneratorViewModel parent) :
            base(parent)
        { }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);

            // Arguments 0 and 1 are read, so the list must hold at least two; the duration and
            // counter properties are not written here.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);

            // A zero and a false byte close the record regardless of the property values.
            bytecode.Add(0);
            bytecode.AddAsByte(false);
        }
    }
}
