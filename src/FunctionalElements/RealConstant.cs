/*
 * Real constant block. It keeps its value as text and passes it through
 * FloatingPointNumberStringConverter at each boundary. Loading converts the saved attribute into
 * UI-culture text, and saving converts it with the device's culture. Compiling converts again and
 * parses a float in the UI culture, written after the common header.
 */
using System.Threading;
using System.Xml.Linq;
using Tumbleweed.Converters;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class RealConstant : Constant
    {
        public static string TypeNameForLibrary
        {
            get { return "Константа типа float"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Константа типа float"; }
        }

        public static string HelpTopic { get { return "konstanta_tipa_float.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.RealConstant; }
        }

        public RealConstant(DiagramRealConstantViewModel parent) : base(parent)
        {
            // Value is read for GetType() before it is assigned, so it must already be non-null
            // here or this line throws.
            Value = (string)FloatingPointNumberStringConverter.Instance.Convert("0.0", Value.GetType(), null, Thread.CurrentThread.CurrentUICulture);
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            var xed = xelement.Attribute(ValueXMLAttributeName);

            if (xed != null)
            {
                // A missing attribute keeps the "0.0" value set in the constructor.
                Value =
                    (string)
                        FloatingPointNumberStringConverter.Instance.Convert(xed.Value, Value.GetType(), null,
                            Thread.CurrentThread.CurrentUICulture);
            }
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);

            // The file form uses the device culture rather than the UI culture, so the decimal
            // separator shown can differ from the one saved.
            xelement.SetAttributeValue(ValueXMLAttributeName, FloatingPointNumberStringConverter.Instance.Convert(Value, Value.GetType(), null, DiagramEntity.Diagram.Device.Culture));

            return xelement;
        }

        public override void ToBytecode(Bytecode bytecode, System.Collections.Generic.IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // float.Parse throws FormatException if the converted text is not a number in the UI
            // culture.
            bytecode.Add(float.Parse((string)FloatingPointNumberStringConverter.Instance.Convert(Value, null, null, Thread.CurrentThread.CurrentUICulture), Thread.CurrentThread.CurrentUICulture));
        }
    }
}
