/*
 * Represents a binary input signal on a diagram: one Boolean output, saved under
 * "BinarySourceSignal". When device state is read, it moves past a 4-byte field and sets its
 * output from the bytes that follow. In simulation, Execute passes over its 6-byte record and
 * GetOutputValue reads the record's default value.
 */
using System;
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed internal class DiagramBinarySourceSignalViewModel : DiagramSourceSignalViewModel
    {
        const string ItemName = "BinarySourceSignal";

        public DiagramBinarySourceSignalViewModel(DiagramViewModel parentDiagram)
        : base(parentDiagram)
        {
        }

        public override FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index)
        {
            return FunctionalElement.DataType.Boolean;
        }

        public override XElement ToXElement()
        {
            var xelement = new XElement(ItemName);
            return base.ToXElement(xelement);
        }

        /// <summary>
        /// The caller has already moved past the function byte, so offset 50 skips to 54, and the
        /// output's state is read there. The returned offset comes from SetStateOfOutput and marks
        /// the next record.
        /// </summary>
        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += 4;

            return SetStateOfOutput(Outputs[0], bytes, offset);
        }

        /// <summary>
        /// Steps over the function code, the signal ID and the default value.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // For example, a record at offset 10 ends at 16.
            return offset + 1 + 4 + 1;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            // The default value follows the function code and the signal ID.
            offset += 1 + 4;
            // outputIndex is ignored because there is only one output. ToBoolean advances the
            // local offset, and ToString gives "True" or "False".
            return bytecode.ToBoolean(ref offset).ToString();
        }
    }
}
