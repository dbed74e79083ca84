/*
 * An int-typed variable: Variable supplies references, naming, the index and bytecode, and this
 * class sets and saves the starting text. The constructor sets InitialValue to "0" and copies it
 * into Value. Loading replaces both with the InitialValue attribute text as written, without
 * parsing it.
 */
using System.Xml.Linq;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class IntegerVariable : Variable
    {
        public static string TypeNameForLibrary => @"Переменная типа int";
        public static string TypeNameForPropertiesDialogTitle => @"Переменная типа int";
        public static string HelpTopic => @"peremennaya_tipa_int.htm";

        public override FunctionID FunctionID => FunctionID.IntegerVariable;

        public IntegerVariable(DiagramIntegerVariableViewModel parent) : base(parent)
        {
            InitialValue = 0.ToString();
            Value = InitialValue;
        }

        #region XML Сериализация
        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            // This attribute is added after Variable writes its VariableIndex attribute on the
            // same element.
            xelement.SetAttributeValue(InitialValueXMLAttributeName, InitialValue);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute attribute = xelement.Attribute(InitialValueXMLAttributeName);
            if (attribute != null)
            {
                InitialValue = attribute.Value;
                // Reloading resets Value to the initial text, which discards any current value.
                Value = InitialValue;
            }
        }
        #endregion
    }
}
