/*
 * Diagram block for a PID controller with eight Real inputs (signal, three coefficients, control
 * cycle, setpoint and output limits) and one Real output, offered only on one device type.
 * SetOutputStates copies the input states into the controller's attributes and reads the output
 * from the device state. Execute simulates the controller in incremental form, keeping the last
 * output and the two previous measurements in the element's own bytecode record. SimulationTime is
 * the only state held on the view model between Execute calls.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Tumbleweed.Converters;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed class DiagramPIDControllerViewModel : DiagramFunctionalElementViewModel
    {
        public const string ItemName= "PIDController";

        /// <summary>
        /// Milliseconds accumulated since the last control step. It starts at 0, so unless the
        /// cycle is 0, the first step waits until the accumulated time reaches a full control
        /// cycle.
        /// </summary>
        private UInt32 SimulationTime = 0;

        /// <summary>
        /// The connector order, which is also the order in which Execute reads the input values
        /// from the bytecode.
        /// </summary>
        public enum InputIdx
        {
            IIDX_INPUT_SIGNAL,
            IIDX_PROPORTIONAL_COEFF,
            IIDX_INTEGRAL_COEFF,
            IIDX_DERIVATIVE_COEFF,
            IIDX_CONTROL_CYCLE,
            IIDX_SETPOINT,
            IIDX_Y_MIN,
            IIDX_Y_MAX,
            IIDX_NUMBER_OF_INPUTS
        }

        public enum OutputIdx
        {
            OIDX_OUTPUT_SIGNAL,
            OIDX_NUMBER_OF_OUTPUTS
        }

        public DiagramPIDControllerViewModel(DiagramViewModel parentDiagram)
             : base(parentDiagram)
        {
            Width = 150;

            NumberOfInputs = (int)InputIdx.IIDX_NUMBER_OF_INPUTS;
            NumberOfOutputs = (int)OutputIdx.OIDX_NUMBER_OF_OUTPUTS;
            MaxNumberOfInputs = NumberOfInputs;
            // Min and max both equal the count, so the eight inputs can be neither added nor
            // removed.
            MinNumberOfInputs = NumberOfInputs;
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Real;

        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override bool
        IsSupported(DeviceViewModel.DeviceType deviceType, DeviceViewModel.DeviceSubtype deviceSubtype, DeviceViewModel.SoftwareVersion deviceSoftwareVersion)
        {
            // Supported only on IrisDin devices, whatever the subtype or software version.
            return deviceType == DeviceViewModel.DeviceType.IrisDin;
        }


        public override int SetOutputStates(byte[] bytes, int offset)
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // The as-cast yields null when Attributes is not a PIDController, and the first
            // assignment below would then throw.
            PIDController pidAttributes = Attributes as PIDController;

            // Each coefficient is turned into text in the UI culture by the converter, then parsed
            // back with that culture's number format.
            pidAttributes.ProportionalCoefficient = double.Parse(
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    Inputs[(int)InputIdx.IIDX_PROPORTIONAL_COEFF].State,
                    null, null, culture), NumberStyles.Float, culture.NumberFormat);
            pidAttributes.IntegralCoefficient = double.Parse(
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    Inputs[(int)InputIdx.IIDX_INTEGRAL_COEFF].State,
                    null, null, culture), NumberStyles.Float, culture.NumberFormat);
            pidAttributes.DerivativeCoefficient = double.Parse(
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    Inputs[(int)InputIdx.IIDX_DERIVATIVE_COEFF].State,
                    null, null, culture), NumberStyles.Float, culture.NumberFormat);

            // From here on the value is handled as milliseconds: it is compared with DeviceCycleMs
            // and later divided by 1000.
            UInt32 controlCycle = (UInt32)(Int32)MsToSecondsConverter.Instance.ConvertBack(
                    Inputs[(int)InputIdx.IIDX_CONTROL_CYCLE].State,
                    null, null, culture);

            // Raised to at least one device cycle and rounded down to a whole multiple of it. With
            // a 100 ms device cycle, 250 becomes 200 and 40 becomes 100.
            controlCycle = controlCycle < Diagram.Device.DeviceCycleMs ? Diagram.Device.DeviceCycleMs :
                (controlCycle / Diagram.Device.DeviceCycleMs) * Diagram.Device.DeviceCycleMs;

            // Stored in seconds, so 200 ms becomes 0.2.
            pidAttributes.ControlCycle = (double)controlCycle / 1000;

            pidAttributes.Setpoint = double.Parse(
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    Inputs[(int)InputIdx.IIDX_SETPOINT].State,
                    null, null, culture), NumberStyles.Float, culture.NumberFormat);
            pidAttributes.Ymin = double.Parse(
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    Inputs[(int)InputIdx.IIDX_Y_MIN].State,
                    null, null, culture), NumberStyles.Float, culture.NumberFormat);
            pidAttributes.Ymax = double.Parse(
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    Inputs[(int)InputIdx.IIDX_Y_MAX].State,
                    null, null, culture), NumberStyles.Float, culture.NumberFormat);

            // The 48 bytes match the span that Execute covers when reading the eight inputs, so
            // the output's data type byte comes next.
            offset += 48;

            offset = SetDataTypeOfOutput(Outputs[(int)OutputIdx.OIDX_OUTPUT_SIGNAL], bytes, offset);
            offset = SetStateOfOutput(Outputs[(int)OutputIdx.OIDX_OUTPUT_SIGNAL], bytes, offset);

            // Steps over the two stored previous measurements, 4 bytes each.
            offset += 2 * sizeof(UInt32);

            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            ++offset;   // datatype, let's assume that it is always should be Real
            float x = float.Parse(GetInputValue(bytecode, ref offset));
            float coefP = float.Parse(GetInputValue(bytecode, ref offset));
            float coefI = float.Parse(GetInputValue(bytecode, ref offset));
            float coefD = float.Parse(GetInputValue(bytecode, ref offset));
            // Converted the same way as in SetOutputStates, but without rounding to the device
            // cycle.
            UInt32 controlCycleMs = (UInt32)(Int32)MsToSecondsConverter.Instance.ConvertBack(GetInputValue(bytecode, ref offset), null, null, System.Threading.Thread.CurrentThread.CurrentUICulture);
            float setpoint = float.Parse(GetInputValue(bytecode, ref offset));
            float yMin = float.Parse(GetInputValue(bytecode, ref offset));
            float yMax = float.Parse(GetInputValue(bytecode, ref offset));

            // Incremental PID coefficients with T in milliseconds. Example: P = 1, I = 0.01, D =
            // 10 and T = 100 give k1 = 0.1, k2 = 1 + 1 + 0.1 = 2.1 and k3 = -1 - 0.2 = -1.2.
            float k1 = coefD / (float)controlCycleMs;
            float k2 = coefP + coefI * (float)controlCycleMs + k1;
            float k3 = -coefP - 2 * k1;

            // Keeps the start of the stored output so the updated values can be written back over
            // it while offset moves on.
            int outputOffset = offset;

            bytecode.ToByte(ref offset); // output data type
            float u = bytecode.ToFloat(ref offset);
            float xLast = bytecode.ToFloat(ref offset);
            float xPreLast = bytecode.ToFloat(ref offset);

            // Time is checked before it is added, so the step's own call adds nothing. With 100 ms
            // cycles and a 200 ms control cycle, SimulationTime runs 0, 100, 200, and the step
            // falls on every third call.
            if (SimulationTime >= controlCycleMs)
            {
                // Example with the coefficients above: u = 0, setpoint 10, x = 8, xLast = 9 and
                // xPreLast = 10 give 2.1*2 - 1.2*1 + 0.1*0 = 3.0.
                float duData = u + k2 * (setpoint - x) + k3 * (setpoint - xLast) + k1 * (setpoint - xPreLast);

                // Limited to the range yMin to yMax, with the upper bound tested first.
                if (duData <= yMax)
                    if (duData >= yMin)
                        u = duData;
                    else
                        u = yMin;
                else u = yMax;

                // The measurements shift only on a control step, so their ages are counted in
                // control cycles, not device cycles.
                SimulationTime = 0;
                xPreLast = xLast; // измерено 2 такта назад
                xLast = x;        // измерено  1 такт  назад
            }
            else
                SimulationTime += (uint)cycleDurationMs;

            // Writes 1 into the data type byte, then u, xLast and xPreLast in the order they were
            // read.
            bytecode.FromByte(1, ref outputOffset);
            bytecode.FromFloat(u, ref outputOffset);
            bytecode.FromFloat(xLast, ref outputOffset);
            bytecode.FromFloat(xPreLast, ref outputOffset);
            // Reading has already moved offset past the output values, so this is the next
            // element's record.
            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // 50 is the leading byte, 48 bytes of inputs and the output data type byte; the next 4
            // bytes hold u.
            offset += 50;
            return bytecode.ToFloat(ref offset).ToString();
        }
    }
}
