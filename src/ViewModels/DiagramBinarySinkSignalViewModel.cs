/*
 * Represents a binary output signal on a diagram: one Boolean input, saved under the
 * "BinarySinkSignal" element name. In simulation it is passed over rather than evaluated, and it
 * always reports its value as false.
 */
using System;
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    sealed internal class DiagramBinarySinkSignalViewModel : DiagramSinkSignalViewModel
    {
        public const string ItemName = "BinarySinkSignal";

        public DiagramBinarySinkSignalViewModel(DiagramViewModel parentDiagram)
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
        /// Passes over the element's 11-byte record without reading it (1 + 6 + 4). For example,
        /// offset 100 returns 111, where the next element's record starts.
        /// </summary>
        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            offset += sizeof(byte); // state
            offset += 6; // parent value + frame
            offset += sizeof(Int32);    // current value 

            return offset;
        }

        /// <summary>
        /// Interpolating false gives Boolean.ToString(), so this returns "False" whatever the
        /// output index.
        /// </summary>
        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            return $"{false}";
        }
    }
}
