/*
 * A bool-typed variable: Variable supplies references, naming, the index and bytecode, and this
 * class sets and saves the starting text. The constructor sets InitialValue to "False" (from
 * bool.ToString) and copies it into Value. Loading replaces both with the InitialValue attribute
 * text exactly as written, without checking it.
 */
using System.Xml.Linq;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class BooleanVariable : Variable
    {
        public static string TypeNameForLibrary => @"Переменная типа bool";
        public static string TypeNameForPropertiesDialogTitle => @"Переменная типа bool";
        public static string HelpTopic => @"peremennaya_tipa_bool.htm";

        public override FunctionID FunctionID => FunctionID.BooleanVariable;

        public BooleanVariable(DiagramBooleanVariableViewModel parent) : base(parent)
        {
            InitialValue = false.ToString();
            Value = InitialValue;
        }

        #region XML Сериализация
        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            // This attribute is written after Variable's VariableIndex attribute, on the same
            // element.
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
                // Value is reset to the loaded initial text, so any earlier current value is
                // dropped.
                Value = InitialValue;
            }
        }
        #endregion
    }
}
