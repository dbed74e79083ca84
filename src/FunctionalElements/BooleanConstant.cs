/*
 * Holds a constant whose Value is the text of a bool, starting at "False". Value is saved to and
 * read from one XML attribute after the base class's own attributes. It is written into bytecode
 * as a single byte after the base record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Tumbleweed.Helpers;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class BooleanConstant
        : Constant
    {
        public static string TypeNameForLibrary => "Константа типа bool";
        public static string TypeNameForPropertiesDialogTitle => "Константа типа bool";

        public static string HelpTopic => "konstanta_tipa_bool.htm";

        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.BooleanConstant;

        public BooleanConstant(ViewModels.DiagramBooleanConstantViewModel parent) :
            base(parent)
        {
            Value = bool.FalseString;
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // bool.Parse accepts True or False in any case and throws FormatException on other
            // text, so Value must hold one of these by the time bytecode is built.
            bytecode.AddAsByte(bool.Parse(Value));
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute? xAttr;
            xAttr = xelement.Attribute(ValueXMLAttributeName);
            // A missing attribute leaves Value as it was, which is "False" for a new element.
            if (xAttr != null)
                Value = xAttr.Value;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            xelement.SetAttributeValue(ValueXMLAttributeName, Value);
            return xelement;
        }
    }
}
