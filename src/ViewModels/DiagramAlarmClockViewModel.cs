/*
 * Diagram block for a timer element with no inputs and one Boolean output, drawn 125 wide and 50
 * high. It saves under its own XML element name and reads its output state from the device state
 * bytes. During simulation it leaves its bytecode record untouched: it only steps over the record
 * and reports the stored Boolean.
 */
using System;
using System.Windows.Controls;
using System.Xml.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    ///      Биметаллический таймер
    /// </summary>
    sealed class DiagramAlarmClockViewModel : DiagramFunctionalElementViewModel
    {
        const string ItemName = "AlarmClock";

        public DiagramAlarmClockViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            Width = 125;
            NumberOfInputs = 0;
            NumberOfOutputs = 1;
        }

        public override double OutputConnectorOffset
        {
            get { return 25; }
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Boolean;
        }

        protected override double CalculateHeight()
        {
            return 50;
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            // The output state sits 10 bytes into the state record, one less than the 11 that
            // GetOutputValue skips, because this offset already lies past the function byte.
            // SetStateOfOutput's result is returned as the next offset.
            offset += 10;
            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Not simulated: the output stays as compiled. Steps over the function code, the two
            // time points (5 bytes each) and the output.
            return offset + 12;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // Skips 11 bytes, the function code (1) plus two 5-byte time points, to reach the
            // output Boolean. That output is the twelfth byte, which matches the 12 bytes that
            // Execute steps over.
            offset += 11;
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }
}
