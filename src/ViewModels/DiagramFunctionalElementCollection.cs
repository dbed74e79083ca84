/*
 * Defines the diagram view models for several function blocks that run on a shared Bytecode
 * buffer: a pulse generator, normally open and normally closed switches, a Boolean constant,
 * rising and falling edge pulse shapers, activation and release delays, RS flip-flops and XOR and
 * OR gates. Each element writes itself to an XElement named after its kind and reports the data
 * type of each connector. Execute is called with the offset of the element's function code. It
 * skips that byte, reads the inputs in order through GetInputValue, reads any state stored right
 * after them, writes the updated state back at saved offsets, and returns the offset past the
 * element so the next element can run. GetOutputValue and SetOutputStates walk the same byte
 * layout to show the current output, and SetOutputStates also copies durations and counters into
 * the element's Attributes object.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Tumbleweed.Converters;
using Tumbleweed.Extensions;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Pulse Generator.
    /// INTPUTS
    /// - Input 1: Duration of 1 in s
    /// - Input 2: Duration of 0 in s
    /// OUTPUTS
    /// - Output 1: Pulse signal (1, 0, 1, 0)
    /// </summary>
    internal sealed class DiagramPulseGeneratorViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Indexes into Inputs that SetOutputStates uses to copy the two durations into the
        /// PulseGenerator attributes.
        /// </summary>
        public const int DurationOfOneIndex = 0;
        public const int DurationOfZeroIndex = 1;

        private const string ItemName = "PulseGenerator";

        /// <summary>
        /// Index of the single Boolean output in Outputs.
        /// </summary>
        public const int OutputSignalIndex = 0;

        public override double InputConnectorOffset
        {
            // The height from CalculateHeight is (2 + 1) * 25 = 75, so 37.5 is half of it.
            get { return 37.5; }
        }

        /// <summary>
        /// Gives the element a fixed width of 125, two inputs and one output, after the base
        /// constructor has run with the parent diagram.
        /// </summary>
        public DiagramPulseGeneratorViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            Width = 125;
            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        /// <summary>
        /// Wraps an empty element named PulseGenerator and hands it to the inherited ToXElement
        /// overload, whose result is returned as it is.
        /// </summary>
        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        /// <summary>
        /// The index is ignored, so every input connector is a Real duration and the only output is
        /// Boolean.
        /// </summary>
        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            if (type == ConnectorViewModel.ConnectorType.Input)
                return FunctionalElement.DataType.Real;
            else
                return FunctionalElement.DataType.Boolean;
        }

        /// <summary>
        /// Fills the PulseGenerator attributes and the output connector from a raw state buffer.
        /// The durations come from the input connectors' State values, not from the bytes. The
        /// buffer supplies only the counter and the output state.
        /// </summary>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            PulseGenerator attributes = Attributes as PulseGenerator;

            // ConvertBack is called with the current UI culture, and its object result is unboxed
            // to int before it is stored as milliseconds.
            attributes.DurationOfOneMs = (int)MsToSecondsConverter.Instance.ConvertBack(Inputs[DurationOfOneIndex].State, null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);
            attributes.DurationOfZeroMs = (int)MsToSecondsConverter.Instance.ConvertBack(Inputs[DurationOfZeroIndex].State, null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);

            // Skips the block of input reference states, whose width comes from
            // StatesOfReferences.SizeOf, so that offset lands on the counter.
            offset += FunctionalElement.StatesOfReferences.SizeOf();

            // BitConverter reads the 4-byte counter in the platform's byte order. The offset then
            // moves past it to the pulse state that SetStateOfOutput reads.
            attributes.PulseDurationCounterMs = BitConverter.ToInt32(bytes, offset);
            offset += 4;

            return SetStateOfOutput(Outputs[OutputSignalIndex], bytes, offset);
        }

        /// <summary>
        /// Runs one cycle. The counter grows by cycleDurationMs, and once it passes the duration of
        /// the current phase the state flips and the counter restarts at 0. For example, with a
        /// 1000 ms high time and a 100 ms cycle, the counter reaches 1000 after ten calls and does
        /// not flip, because the test is strictly greater. It reaches 1100 on the eleventh call and
        /// the output drops, so the high phase spans eleven executions.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // The element starts on its function-code byte, and the inputs follow it.
            offset++;   // SWC

            // Each GetInputValue call returns the input's value as text and moves offset past it,
            // so the two calls must stay in this order to match the bytecode layout.
            uint durationOfOneMs = (uint)(int)MsToSecondsConverter.Instance.ConvertBack(GetInputValue(bytecode, ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);    // TD
            uint durationOfZeroMs = (uint)(int)MsToSecondsConverter.Instance.ConvertBack(GetInputValue(bytecode, ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);   // TD
            // Saves the positions of the counter and the state, because the reads that follow move
            // offset past them and the updated values must be written back in place.
            int durationCounterMsOffset = offset;
            uint durationCounterMs = bytecode.ToUInt32(ref offset);                 // Current Count
            int pulseStateOffset = offset;
            bool pulseState = bytecode.ToBoolean(ref offset);                       // Currrent pulse state

            durationCounterMs = durationCounterMs + (uint)cycleDurationMs;

            // Only the duration of the phase the output is currently in is compared. A high phase
            // is timed against the one-duration and a low phase against the zero-duration.
            if (pulseState)     // Output is 1
            {
                if (durationCounterMs > durationOfOneMs)
                {
                    pulseState = false;
                    durationCounterMs = 0;
                }
            }
            else
            {
                if (durationCounterMs > durationOfZeroMs)
                {
                    pulseState = true;
                    durationCounterMs = 0;
                }
            }

            // The writes advance only the saved local offsets through ref, so the returned offset
            // still points past the pulse state.
            bytecode.FromUInt32(durationCounterMs, ref durationCounterMsOffset);
            bytecode.FromBoolean(pulseState, ref pulseStateOffset);

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Unlike SetOutputStates, this offset starts at the function code, so the size of
            // Function is added on top of the skipped state and value sizes. The outputIndex
            // argument is not used because there is one output.
            offset = offset + FunctionalElement.StatesOfReferences.SizeOf() + FunctionalElement.DataType.Real.SizeOf() + FunctionalElement.DataType.Function.SizeOf();  // Skip DurationOf1 and 0 and PulseDurationCounter and functions

            return bytecode.ToBoolean(ref offset).ToString();
        }

        protected override double CalculateHeight()
        {
            // The height grows with the input count: two inputs give (2 + 1) * 25 = 75.
            return (NumberOfInputs + 1) * 25;
        }
    }
    
    /// <summary>
    /// NO Switch part.
    /// </summary>
    internal sealed class DiagramNOSwitchViewModel : DiagramSwitchViewModel
    {
        private const string ItemName = "NOSwitch";

        public DiagramNOSwitchViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        /// <summary>
        /// Reads the signal and the condition in order. bool.Parse accepts only the texts True or
        /// False, in any letter case, and throws FormatException otherwise.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            bool signal = bool.Parse(GetInputValue(bytecode, ref offset));
            bool condition = bool.Parse(GetInputValue(bytecode, ref offset));

            // Passes the signal through only while the condition is true, so the output equals
            // signal && condition. For example, a true signal with a false condition gives false.
            bool output = condition ? signal : false;

            // The output byte sits right after the two inputs, and writing it moves offset to the
            // start of the next element.
            bytecode.FromBoolean(output, ref offset);

            return offset;
        }
    }

    /// <summary>
    /// NC Switch part.
    /// </summary>
    internal sealed class DiagramNCSwitchViewModel : DiagramSwitchViewModel
    {
        private const string ItemName = "NCSwitch";

        public DiagramNCSwitchViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        /// <summary>
        /// Mirrors the NO switch but inverts the condition's role, using the same input reading and
        /// output position.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            bool signal = bool.Parse(GetInputValue(bytecode, ref offset));
            bool condition = bool.Parse(GetInputValue(bytecode, ref offset));

            // A true condition forces the output to false, and a false condition passes the signal
            // through. For example, signal true with condition false gives true.
            bool output = condition ? false : signal;

            bytecode.FromBoolean(output, ref offset);

            return offset;

        }
    }

    /// <summary>
    /// Boolean Constant:
    /// 
    /// - Output - Type of boolean with value from InitialValue attribute.
    /// </summary>
    internal sealed class DiagramBooleanConstantViewModel : DiagramConstantViewModel
    {
        private const string ItemName = "BooleanConstant";

        public DiagramBooleanConstantViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        /// <summary>
        /// The constant has no inputs of another type, so every connector is reported as Boolean
        /// for any index.
        /// </summary>
        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Boolean;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        /// <summary>
        /// The state buffer of a constant holds just its output value, so the offset is passed
        /// straight to SetStateOfOutput without skipping anything.
        /// </summary>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // The constant's value is already stored in the bytecode, so executing only steps over
            // the function-code byte and the value byte.
            return offset + 2;   // Skip function code and value
        }

        /// <summary>
        /// This offset starts at the function code, unlike the one in SetOutputStates, so one byte
        /// is skipped before the value. bool.ToString formats the value as True or False.
        /// </summary>
        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            ++offset;   // Skip function code
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }


    /// <summary>
    /// RisingEdge Pulse Shaper.
    /// Creates pulse of the desired width when rising edge if input signal is detected:
    ///         ┌───────────
    /// Input───┘
    ///                 ┌───────────
    ///         ────────┴───────────
    ///         width ms>          width ms>
    /// 
    /// INPUTS
    /// - Input 1:
    /// - Input 2: Pulse duration
    /// 
    /// OUTPUTS
    /// - Output 1: Pulse signal 
    /// </summary>
    internal sealed class DiagramRisingEdgePulseShaperViewModel : DiagramPulseShaperViewModel
    {
        private const string ItemName = "RisingEdgePulseShaper";

        /// <summary>
        /// Adds only its XML name. Edge detection is the inherited IsEdge, which is true when the
        /// signal is high now and was low on the previous cycle.
        /// </summary>
        public DiagramRisingEdgePulseShaperViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }
    }


    /// <summary>
    /// FallingEdge Pulse Shaper.
    /// Creates pulse of the desired width when falling edge if input signal is detected:
    ///         ───────────┐
    /// Input   ───────────┴────
    ///         
    ///         ───────────┐
    ///         ───────────┴────
    ///         width ms>
    /// 
    /// INPUTS
    /// - Input 1:
    /// - Input 2: Pulse duration
    /// 
    /// OUTPUTS
    /// - Output 1: Pulse signal 
    /// </summary>
    internal sealed class DiagramFallingEdgePulseShaperViewModel : DiagramPulseShaperViewModel
    {
        private const string ItemName = "FallingEdgePulseShaper";

        public DiagramFallingEdgePulseShaperViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        /// <summary>
        /// Reports a high-to-low transition: the signal is false now and was true on the previous
        /// execution.
        /// </summary>
        protected override bool IsEdge(bool signal, bool previousCondition)
        {
            return !signal && previousCondition;
        }
    }

    /// <summary>
    /// Holds the logic shared by both pulse shapers. Subclasses change only IsEdge and their XML
    /// name, while the byte layout (input states, a 4-byte counter, the previous condition and the
    /// output) stays the same.
    /// </summary>
    internal abstract class DiagramPulseShaperViewModel : DiagramFunctionalElementViewModel
    {
        public const int InputSignalIndex = 0;
        public const int PulseDurationIndex = 1;

        // Outputs
        public const int OutputSignalIndex = 0;


        public DiagramPulseShaperViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            // The width is fixed at 125, and there are two inputs (the signal and the pulse
            // duration) and one output.
            Width = 125;

            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // Index 0 is Boolean for both connector types. Any other input index is a Real
            // duration, and every output is Boolean.
            if (index == InputSignalIndex || type == ConnectorViewModel.ConnectorType.Output)
                return FunctionalElement.DataType.Boolean;
            else
                return FunctionalElement.DataType.Real;
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            PulseShaper attributes = Attributes as PulseShaper;

            // The pulse duration is taken from the second input connector's State, not from the
            // buffer, and is unboxed to int milliseconds.
            attributes.PulseDurationMs = (int)MsToSecondsConverter.Instance.ConvertBack(Inputs[PulseDurationIndex].State, null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);

            offset += FunctionalElement.StatesOfReferences.SizeOf();

            // The 4-byte remaining-time counter follows the input reference states.
            attributes.PulseDurationCounterMs = BitConverter.ToInt32(bytes, offset);

            offset += 4;

            // Steps over the previous-condition byte so that SetStateOfOutput reads the output
            // byte that follows it.
            offset += 1;

            return SetStateOfOutput(Outputs[OutputSignalIndex], bytes, offset);
        }

        /// <summary>
        /// Runs one cycle. An edge starts a pulse only while the counter is idle at 0, and the
        /// counter then counts down by the cycle time until it runs out. For example, with a 250 ms
        /// duration and a 100 ms cycle, the edge cycle sets the counter to 250 and outputs true.
        /// The counter then falls to 150 (true), 50 (true) and -50, which is reset to 0 with the
        /// output false, so the pulse lasts three executions.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC
            
            bool signal = bool.Parse(GetInputValue(bytecode, ref offset));
            uint pulseDurationMs = (uint)(int)MsToSecondsConverter.Instance.ConvertBack(GetInputValue(bytecode, ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);
            int pulseDurationCounterMsOffset = offset;
            // The counter is held in a signed 64-bit value so that subtracting the cycle time can
            // go below zero and be caught by the positive check, instead of wrapping as an
            // unsigned value would.
            Int64 pulseDurationCounterMs = bytecode.ToUInt32(ref offset);        // Current Count
            bool previousCondition = bytecode.ToBoolean(ref offset);                  // Previous condition
            bool output = false;            // Output of function

            // Steps over the output byte so that the returned offset points past the element. The
            // output itself is written through the saved offset below.
            offset += 1;

            // Edges are examined only when no pulse is running. An edge that arrives during a
            // pulse is ignored, although previousCondition is still updated at the end.
            if (pulseDurationCounterMs == 0)    // Not active make operation
            {
                // A pulse duration of 0 never starts a pulse, even when an edge is detected.
                if (IsEdge(signal, previousCondition) && pulseDurationMs > 0)        // Detected edge
                {
                    pulseDurationCounterMs = pulseDurationMs; // CNT = PARAM1
                    output = true;
                }
            }
            else    // Counting
            {
                pulseDurationCounterMs -= cycleDurationMs;

                if (pulseDurationCounterMs > 0)
                {
                    output = true;
                }
                else
                {
                    // Clamps an overshoot to 0, which also marks the shaper as idle for the next
                    // edge.
                    pulseDurationCounterMs = 0;
                }
            }

            // Stores the current signal for the next cycle's IsEdge comparison, whatever branch
            // ran.
            previousCondition = signal;

            // The three writes share one saved offset that each write advances, so they land in
            // layout order: counter, previous condition, then output.
            bytecode.FromUInt32((UInt32)pulseDurationCounterMs, ref pulseDurationCounterMsOffset);      // Write back calculated delay
            bytecode.FromBoolean(previousCondition, ref pulseDurationCounterMsOffset);
            bytecode.FromBoolean(output, ref pulseDurationCounterMsOffset);

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Adds the sizes of the input states, the Real-sized counter, the Boolean previous
            // condition and the function code to reach the output byte.
            offset += FunctionalElement.StatesOfReferences.SizeOf() + FunctionalElement.DataType.Real.SizeOf() + FunctionalElement.DataType.Boolean.SizeOf() + FunctionalElement.DataType.Function.SizeOf();   // Get to Output
            return bytecode.ToBoolean(ref offset).ToString();
        }

        protected virtual bool IsEdge(bool signal, bool previousCondition)
        {
            // The default detects a rising edge: the signal is true now and was false on the
            // previous cycle.
            return signal && !previousCondition;
        }
    }

    /// <summary>
    /// 
    /// Delays
    ///  
    /// INPUTS
    /// - Input 1: Input event signal
    /// - Input 2: Time in s
    /// 
    /// OUTPUTS
    /// - Output 1: Output signal
    /// </summary>
    internal abstract class DiagramDelayViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Indexes of the event signal and the delay time inputs used by SetOutputStates, together
        /// with the single output index.
        /// </summary>
        public const int InputSignalIndex = 0;
        public const int DelayValueIndex = 1;

        // Outputs
        public const int OutputSignalIndex = 0;

        public DiagramDelayViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            // The width is fixed at 100, and there are two inputs (the event signal and the delay
            // time) and one output.
            Width = 100;

            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // Index 0 is Boolean, every output is Boolean, and the remaining input, the delay
            // time, is Real.
            if (index == InputSignalIndex || type == ConnectorViewModel.ConnectorType.Output)
                return FunctionalElement.DataType.Boolean;
            else
                return FunctionalElement.DataType.Real;
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            Delay attributes = Attributes as Delay;

            // The delay time comes from the second input connector's State, unboxed to int
            // milliseconds.
            attributes.DelayValueMs = (int)MsToSecondsConverter.Instance.ConvertBack(Inputs[DelayValueIndex].State, null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);

            offset += FunctionalElement.StatesOfReferences.SizeOf();

            // The 4-byte counter follows the input reference states, and the output state is read
            // right after it.
            attributes.DelayCounterMs = BitConverter.ToInt32(bytes, offset);

            offset += 4;

            return SetStateOfOutput(Outputs[OutputSignalIndex], bytes, offset);
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Starts from the function code and skips the input states, the Real-sized counter and
            // the function code size to reach the output byte.
            offset += FunctionalElement.StatesOfReferences.SizeOf() + FunctionalElement.DataType.Real.SizeOf() + FunctionalElement.DataType.Function.SizeOf();   // Get to Output
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }


    /// <summary>
    ///  Counts given time in milliseconds when falling edge of input signal is detected.
    /// </summary>
    internal sealed class DiagramReleaseDelayViewModel : DiagramDelayViewModel
    {
        private const string ItemName = "ReleaseDelay";

        public DiagramReleaseDelayViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        /// <summary>
        /// Times how long a falling edge is held. While the signal stays low after having been
        /// high, the counter grows each cycle. For example, with a 300 ms delay and a 100 ms cycle,
        /// the counter goes 100, 200, 300 (not greater), then 400, at which point it resets and the
        /// stored condition becomes false, ending the timing after four executions.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            bool signal = bool.Parse(GetInputValue(bytecode, ref offset));
            uint delayTimeMs = (uint)(int)MsToSecondsConverter.Instance.ConvertBack(GetInputValue(bytecode, ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);

            int delayCounterMsOffset = offset;
            uint delayCounterMs = bytecode.ToUInt32(ref offset);     // Current Count
            bool previousCondition = bytecode.ToBoolean(ref offset); // Previous condition

            // The falling-edge test stays true on later cycles because previousCondition is left
            // at true while counting, so one edge drives the whole delay.
            if (!signal && previousCondition)        // Detected fallin edge
            {
                delayCounterMs = delayCounterMs + (uint)cycleDurationMs;

                // The stored condition is updated only when the time runs out, which stops the
                // edge test from firing again.
                if (delayCounterMs > delayTimeMs)   // Time is over, reset counter
                {
                    delayCounterMs = 0;
                    previousCondition = signal;     // Save condition
                }
            }
            else        // There is no falling edge
            {
                // Any other input, including the signal going high again during counting, clears
                // the counter and records the current signal.
                delayCounterMs = 0;                 // Reset counter
                previousCondition = signal;         // Save condition
            }

            // The counter and the previous condition are written back in order through the saved
            // offset. The returned offset already points past both.
            bytecode.FromUInt32(delayCounterMs, ref delayCounterMsOffset);        // Write back calculated delay
            bytecode.FromBoolean(previousCondition, ref delayCounterMsOffset);

            return offset;
        }
    }


    /// <summary>
    /// Times a held rising edge in the same way as the release delay: the counter runs while the
    /// signal is high and the stored condition is still false.
    /// </summary>
    internal sealed class DiagramActivationDelayViewModel : DiagramDelayViewModel
    {
        private const string ItemName = "ActivationDelay";

        public DiagramActivationDelayViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            bool signal = bool.Parse(GetInputValue(bytecode, ref offset));
            uint delayTimeMs = (uint)(int)MsToSecondsConverter.Instance.ConvertBack(GetInputValue(bytecode, ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);

            int delayCounterMsOffset = offset;
            uint delayCounterMs = bytecode.ToUInt32(ref offset);     // Current Count
            bool previousCondition = bytecode.ToBoolean(ref offset); // Previous condition

            // The rising-edge test stays true across cycles because previousCondition remains
            // false until the delay expires.
            if (signal && !previousCondition)        // Detected rising edge
            {
                delayCounterMs = delayCounterMs + (uint)cycleDurationMs;

                // When the delay runs out, the counter returns to 0 and the stored condition
                // becomes true, so timing stops until the signal drops and rises again.
                if (delayCounterMs > delayTimeMs)   // Time is over, reset counter
                {
                    delayCounterMs = 0;
                    previousCondition = signal;     // Save condition
                }
            }
            else        // There is no rising edge
            {
                // A low signal, or one that was already recorded as high, clears the counter.
                delayCounterMs = 0;                 // Reset counter
                previousCondition = signal;         // Save condition
            }

            bytecode.FromUInt32(delayCounterMs, ref delayCounterMsOffset);        // Write back calculated delay
            bytecode.FromBoolean(previousCondition, ref delayCounterMsOffset);

            return offset;
        }
    }

    /// <summary>
    /// RS Flip Flop with Memory..
    /// 
    /// INPUTS
    /// - Input 1: S
    /// - Input 2: R
    /// 
    /// OUTPUTS
    /// - Output 1: Q
    /// </summary>
    internal sealed class DiagramRSMFlipflopViewModel : DiagramRSFlipflopViewModel
    {
        private const string ItemName = "RSMFlipflop";

        public DiagramRSMFlipflopViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // Skips the input states and a 4-byte previous-state field to reach the Q output byte.
            offset += FunctionalElement.StatesOfReferences.SizeOf() + 4;   // Skip input states and previous state

            return SetStateOfOutput(Outputs[OutputIndex], bytes, offset);
        }

        /// <summary>
        /// Reset takes priority over set, and when neither input is active the stored Q byte keeps
        /// its value from earlier cycles.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC
            
            bool setSignal = bool.Parse(GetInputValue(bytecode, ref offset));
            bool resetSignal = bool.Parse(GetInputValue(bytecode, ref offset));

            // The 4-byte previous-state field is stepped over without being read or written.
            offset += 4;  // Previous state

            // When set and reset are both true, this branch wins and Q becomes false.
            if (resetSignal == true)
            {
                bytecode.FromBoolean(false, ref offset);

            }
            else if (setSignal == true)
            {
                bytecode.FromBoolean(true, ref offset);
            }
            else
            {
                // Leaves Q untouched and only moves past it, which is what holds the last value.
                offset++;
            }

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Starts from the function code, so the Function size is added on top of the input
            // states and the 4-byte previous state.
            offset = offset + FunctionalElement.StatesOfReferences.SizeOf() + 4 + FunctionalElement.DataType.Function.SizeOf();    // Skip SWC and input states and previous output state

            return bytecode.ToBoolean(ref offset).ToString();
        }
    }

    /// <summary>
    /// RS Flip Flop.
    /// 
    /// INPUTS
    /// - Input 1: S
    /// - Input 2: R
    /// 
    /// OUTPUTS
    /// - Output 1: Q
    /// </summary>
    internal class DiagramRSFlipflopViewModel : DiagramFlipflopViewModel
    {
        private const string ItemName = "RSFlipflop";

        public DiagramRSFlipflopViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            return ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // Only the input states come before the Q byte in this layout.
            offset += FunctionalElement.StatesOfReferences.SizeOf();   // Skip input states

            return SetStateOfOutput(Outputs[OutputIndex], bytes, offset);
        }

        /// <summary>
        /// Writes Q right after the inputs. Reset wins over set, and if neither is active the byte
        /// is skipped so that the earlier Q remains.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset++;   // SWC

            bool setSignal = bool.Parse(GetInputValue(bytecode, ref offset));
            bool resetSignal = bool.Parse(GetInputValue(bytecode, ref offset));

            if (resetSignal == true)
            {
                bytecode.FromBoolean(false, ref offset);

            }
            else if (setSignal == true)
            {
                bytecode.FromBoolean(true, ref offset);
            }
            else
            {
                // Skips the Q byte without writing it, which keeps the stored value.
                offset++;
            }

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Counts the function code as well as the input states, because this offset starts at
            // the function code.
            offset = offset + FunctionalElement.StatesOfReferences.SizeOf() + FunctionalElement.DataType.Function.SizeOf();    // Skip SWC and input states 

            return bytecode.ToBoolean(ref offset).ToString();
        }
    }

    internal abstract class DiagramFlipflopViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Index of the single Q output in Outputs.
        /// </summary>
        public const int OutputIndex = 0;

        /// <summary>
        /// Both flip-flops have two inputs, S then R, and one output.
        /// </summary>
        public DiagramFlipflopViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // Every connector of a flip-flop is Boolean, whatever its type or index.
            return FunctionalElement.DataType.Boolean;
        }
    }

    /// <summary>
    /// XOR Gate.
    /// </summary>
    internal sealed class DiagramXorGateViewModel : DiagramLogicGateViewModel
    {
        private const string ItemName = "XorGate";

        /// <summary>
        /// XML attribute that stores the variable input count.
        /// </summary>
        private const string NumberOfInputsAttributeName = "NumberOfInputs";

        public DiagramXorGateViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        /// <summary>
        /// The base fields are loaded first, and then the input count is overridden. A missing or
        /// non-numeric attribute leaves the current NumberOfInputs unchanged.
        /// </summary>
        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute numberOfInputs = xelement.Attribute(NumberOfInputsAttributeName);

            int numberOfInputsValue;

            if (numberOfInputs != null && int.TryParse(numberOfInputs.Value, out numberOfInputsValue))
            {
                NumberOfInputs = numberOfInputsValue;
            }
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            // Saves the input count as text so that FromXElement can restore it.
            xelement.SetAttributeValue(NumberOfInputsAttributeName, NumberOfInputs.ToString());

            return ToXElement(xelement);
        }

        protected override bool DoOperation(bool[] arguments)
        {
            // Folds the inputs with exclusive or, starting from false, so the result is true
            // exactly when an odd number of inputs are true. For example, three true inputs give
            // true, two give false, and an empty array gives false.
            return arguments.Aggregate(false, (result, next) => result ^ next);
        }
    }

    /// <summary>
    /// OR Gate.
    /// </summary>
    internal sealed class DiagramOrGateViewModel : DiagramLogicGateViewModel
    {
        private const string ItemName = "OrGate";

        /// <summary>
        /// XML attribute that stores the variable input count.
        /// </summary>
        private const string NumberOfInputsAttributeName = "NumberOfInputs";

        public DiagramOrGateViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        /// <summary>
        /// Restores the input count after the base fields load. An absent or unparsable value keeps
        /// the existing count.
        /// </summary>
        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute numberOfInputs = xelement.Attribute(NumberOfInputsAttributeName);

            int numberOfInputsValue;

            if (numberOfInputs != null && int.TryParse(numberOfInputs.Value, out numberOfInputsValue))
            {
                NumberOfInputs = numberOfInputsValue;
            }
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);

            // Saves the input count as text for FromXElement to read back.
            xelement.SetAttributeValue(NumberOfInputsAttributeName, NumberOfInputs.ToString());

            return ToXElement(xelement);
        }

        protected override bool DoOperation(bool[] arguments)
        {
            // Folds the inputs with or, starting from false, so any single true input makes the
            // result true, and an empty array gives false.
            return arguments.Aggregate(false, (result, next) => result | next);
        }
    }

    internal abstract class DiagramLogicElementViewModel : DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// Defaults to two inputs and one output, and allows at most nine inputs.
        /// </summary>
        public DiagramLogicElementViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            NumberOfInputs = 2;
            NumberOfOutputs = 1;
            MaxNumberOfInputs = 9;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            // Every connector is Boolean, whatever its type or index.
            return FunctionalElement.DataType.Boolean;
        }        
    }
}
