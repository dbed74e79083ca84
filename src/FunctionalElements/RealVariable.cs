/*
 * A float-typed variable whose starting text goes through FloatingPointNumberStringConverter. The
 * constructor and FromXElement convert with the current UI culture, while ToXElement converts with
 * DiagramEntity.Diagram.Device.Culture. As a result, the culture passed for stored text can differ
 * from the one used for the text kept in memory. After construction or loading, Value matches
 * InitialValue.
 */
using System;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;
using System.Threading;
using Tumbleweed.Converters;
using System.Xml.Linq;
using System.Windows;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class RealVariable : Variable
    {
        public static string TypeNameForLibrary => @"Переменная типа float";
        public static string TypeNameForPropertiesDialogTitle => @"Переменная типа float";
        public static string HelpTopic => @"peremennaya_tipa_float.htm";

        public override FunctionID FunctionID => FunctionID.RealVariable;

        public RealVariable(DiagramRealVariableViewModel parent) : base(parent)
        {
            // Value.GetType() is called on the still-empty string field, so the target type passed
            // is System.String, and "0.0" is the source text.
            InitialValue = (string)FloatingPointNumberStringConverter.Instance.Convert(
                "0.0", 
                Value.GetType(), 
                null, 
                Thread.CurrentThread.CurrentUICulture);
            Value = InitialValue;
        }

        #region XML Сериализация
        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute attribute = xelement.Attribute(InitialValueXMLAttributeName);
            if (attribute != null)
            {
                // A missing attribute keeps the converted zero set by the constructor.
                InitialValue = (string)FloatingPointNumberStringConverter.Instance.Convert(
                    attribute.Value, 
                    Value.GetType(), 
                    null, 
                    Thread.CurrentThread.CurrentUICulture);
                Value = InitialValue;
            }
        }

        public override XElement ToXElement(XElement xelement)
        {
            // Variable writes the VariableIndex attribute first, and InitialValue follows it.
            base.ToXElement(xelement);
            xelement.SetAttributeValue(
                InitialValueXMLAttributeName, 
                (string)FloatingPointNumberStringConverter.Instance.Convert(
                    InitialValue, 
                    Value.GetType(), 
                    null, 
                    DiagramEntity.Diagram.Device.Culture));
            return xelement;
        }
        #endregion
    }
}
