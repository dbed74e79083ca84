/*
 * Integer constant block. It keeps its value as text in the inherited Value, starting at "0", and
 * saves that text unchanged as an XML attribute. The text is parsed to an int only when compiling,
 * where the number follows the common header.
 */
using System.Xml.Linq;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class IntegerConstant : Constant
    {
        public static string TypeNameForLibrary
        {
            get { return "Константа типа int"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Константа типа int"; }
        }

        public static string HelpTopic { get { return "konstanta_tipa_int.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.IntegerConstant; }
        }

        public IntegerConstant(DiagramIntegerConstantViewModel parent) : base(parent)
        {
            Value = 0.ToString();
        }

        public override void ToBytecode(Bytecode bytecode, System.Collections.Generic.IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // int.Parse uses the current culture and throws on text that is not a whole number in
            // int range, for example "1.5" or "3000000000".
            bytecode.Add(int.Parse(Value));
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            // A missing attribute keeps the "0" set in the constructor.
            var xed = xelement.Attribute(ValueXMLAttributeName);

            if (xed != null)
            {
                Value = xed.Value;
            }
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);

            xelement.SetAttributeValue(ValueXMLAttributeName,Value);

            return xelement;
        }
    }
}
