using System.Linq;
using System.Xml.Linq;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Multiplication of a variable number of inputs, saved and restored as NumberOfInputs. Its
    /// record (Multiplication.ToBytecode) holds the output data type, the number of divisors
    /// (always 0) and the argument list but no result, so the product is worked out whenever it is
    /// needed.
    /// </summary>
    internal sealed class DiagramMultiplicationViewModel : DiagramAlgebraicElementViewModel
    {
        private const string ItemName = "Multiplication";
        private const string NumberOfInputsAttributeName = "NumberOfInputs";

        public DiagramMultiplicationViewModel(DiagramViewModel parentDiagram)
            : base(parentDiagram)
        {
            MaxNumberOfInputs = 9;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            XAttribute attribute = xelement.Attribute(NumberOfInputsAttributeName);
            int numberOfInputs;
            if (attribute != null && int.TryParse(attribute.Value, out numberOfInputs))
            {
                NumberOfInputs = numberOfInputs;
            }
        }

        public override XElement ToXElement()
        {
            XElement xelement = new XElement(ItemName);
            xelement.SetAttributeValue(NumberOfInputsAttributeName, NumberOfInputs.ToString());
            return base.ToXElement(xelement);
        }

        public override int SetOutputStates(byte[] bytes, int offset)
        {
            offset += 1 + 4;    // Output data type, NegativeCountOfInverseFunctionArguments
            offset += 1 + bytes[offset] * 6;    // Number of arguments and the arguments

            // The inputs already hold the states of the elements before this one.
            float product = DoOperation(Inputs.Select(input => float.Parse(input.State)).ToArray());
            SetStateOfOutput(Outputs[0], product.ToString("F3"));

            return offset;
        }

        public override int Execute(Bytecode bytecode, int offset, int cycleDurationMs)
        {
            // Nothing is stored: steps over the function code, the output data type, the number
            // of divisors and the arguments.
            offset += 1 + 1 + 4;
            bytecode.ToListOfFunctionArguments(ref offset);

            return offset;
        }

        public override string GetOutputValue(Bytecode bytecode, int offset, int outputIndex)
        {
            offset += 1 + 1 + 4;    // SWC, output data type, NegativeCountOfInverseFunctionArguments
            int count = bytecode.ToByte(ref offset);

            return DoOperation(GetArguments(bytecode, ref offset, count)).ToString();
        }

        protected override float DoOperation(float[] arguments)
        {
            return arguments.Aggregate(1.0F, (result, next) => result * next);
        }
    }
}
