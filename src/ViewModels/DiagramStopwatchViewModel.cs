/*
 * Diagram block for a stopwatch with two Boolean inputs and one Real output that shows elapsed
 * seconds. Its record holds the input references followed by a 4-byte millisecond count.
 * SetOutputStates reads that count from device state into the Stopwatch attributes and the output.
 * Execute updates the count in the bytecode on each simulated cycle, and GetOutputValue converts
 * it to seconds for display.
 */
using System;
using System.Text;
using System.Xml.Linq;

using Tumbleweed.Converters;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /* 
     * The stopwatch has 2 inputs: Start and Reset. Time measurement runs while Start 
     * is High, resets when Reset is High.
     */
    sealed class DiagramStopwatchViewModel: DiagramFunctionalElementViewModel
    {
        /// <summary>
        /// These indices match the order in which Execute reads the inputs: Start first, then
        /// Reset.
        /// </summary>
        public const Int32 StartInputIndex = 0;
        public const Int32 ResetInputIndex = 1;
        public const Int32 MillisecondOutputIndex = 0;
        public const string ItemName = "Stopwatch";

        public override double InputConnectorOffset
        {
            get { return 37.5; }
        }
        public override double OutputConnectorOffset
        {
            get { return 12.5; }
        }

        public DiagramStopwatchViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            Width = 100;
            NumberOfInputs = 2;
            NumberOfOutputs = 1;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            if (type == ConnectorViewModel.ConnectorType.Input)
                return FunctionalElement.DataType.Boolean;

            return FunctionalElement.DataType.Real;
        }

        protected override double CalculateHeight()
        {
            return 75;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // The stored count is a 4-byte integer after the input references, shown on the output
            // in seconds.
            offset += FunctionalElement.StatesOfReferences.SizeOf();
            // A direct cast, so Attributes must be a Stopwatch or InvalidCastException is thrown.
            Stopwatch stw = (Stopwatch)Attributes;
            // BitConverter reads the count in the machine's byte order.
            stw.Milliseconds = BitConverter.ToInt32(bytes, offset);
            offset += 4;

            // This overload's return value is not used; the offset was already advanced by hand
            // above.
            SetStateOfOutput(Outputs[MillisecondOutputIndex], (string)MsToSecondsConverter.Instance.Convert(
                    stw.Milliseconds, null, null, System.Threading.Thread.CurrentThread.CurrentUICulture));
            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            ++offset; // datatype, let's assume that it is always should be Boolean
            bool startValue = bool.Parse(GetInputValue(bytecode, ref offset));
            bool resetValue = bool.Parse(GetInputValue(bytecode, ref offset));
            // Saves the count's position so the new value can overwrite it after offset has moved
            // past.
            int outputOffset = offset;
            UInt32 millisecondsValue = bytecode.ToUInt32(ref offset);

            // Reset takes priority over Start. With 100 ms cycles, three calls with Start held
            // give 300, and one call with Reset gives 0.
            if (resetValue == true)
            {
                millisecondsValue = 0;
            }
            else if (startValue == true)
            {
                // UInt32 addition wraps back to small values after about 49.7 days of simulated
                // time.
                millisecondsValue += (uint)cycleDurationMs;
            }

            bytecode.FromUInt32(millisecondsValue, ref outputOffset);
            // Points past the count, at the next element's record.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Skips the leading byte and the input references to reach the count. It is read here
            // as Int32 while Execute writes a UInt32; values below 2^31 read the same either way.
            offset += 1 + FunctionalElement.StatesOfReferences.SizeOf();
            return (string)MsToSecondsConverter.Instance.Convert(
                    bytecode.ToInt32(ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }
    }
}
