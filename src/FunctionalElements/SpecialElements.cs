/*
 * Defines the subsystem and condition elements, which each add one persisted setting to the base
 * element: a conditional flag for the subsystem and an expression text for the condition. Both
 * compile to nothing, since their ToBytecode overrides are empty and do not call the base. Each
 * setting raises a changing notification through the diagram entity before a real change and a
 * changed one after it. Both settings travel with the element through XML saving and loading, and
 * CopyTo also carries the condition's expression.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Подсистема
    /// </summary>
    internal sealed class Subsystem : FunctionalElement
    {
        public static string TypeNameForLibrary => "Подсистема";

        public static string TypeNameForPropertiesDialogTitle => TypeNameForLibrary;

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.None;


        /// <summary>
        /// Условная подсистема?
        /// </summary>
        const string IsConditionalAttributeName = "IsConditional";

        bool isConditional;

        public bool IsConditional
        {
            get => isConditional;
            set
            {
                if (isConditional != value)
                {
                    // The attribute-name constant doubles as the change-notification name; it
                    // equals nameof(IsConditional), so listeners see the property's own name.
                    DiagramEntity.NotifyPropertyChanging(IsConditionalAttributeName);
                    isConditional = value;
                    NotifyPropertyChanged(IsConditionalAttributeName);
                }
            }
        }


        public Subsystem(DiagramSubsystemViewModel parent) : base(parent) { }

        /// <summary>
        /// Writes nothing, not even the base element's data, so a subsystem leaves no entry of its
        /// own in the bytecode.
        /// </summary>
        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
        }

        public override XElement ToXElement(XElement xelement)
        {
            xelement = base.ToXElement(xelement);
            xelement.SetAttributeValue(IsConditionalAttributeName, IsConditional);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            if (xelement.Attribute(IsConditionalAttributeName) is XAttribute attribute)
            {
                // bool.Parse accepts "true" or "false" in any letter case, which covers the value
                // ToXElement writes. Other text throws FormatException after the base data is
                // loaded, and an absent attribute keeps the current flag.
                IsConditional = bool.Parse(attribute.Value);
            }
        }
    }


    /// <summary>
    /// Условие
    /// </summary>
    internal sealed class ConditionalElement : FunctionalElement
    {
        public static string TypeNameForLibrary => "Условие";

        public static string TypeNameForPropertiesDialogTitle => TypeNameForLibrary;

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.Condition;

        /// <summary>
        /// Выражение - условие
        /// </summary>
        const string ExpressionAttributeName = "Expression";

        string expression = string.Empty;

        public string Expression
        {
            get => expression;
            set
            {
                if (expression != value)
                {
                    DiagramEntity.NotifyPropertyChanging(ExpressionAttributeName);
                    expression = value;
                    NotifyPropertyChanged(ExpressionAttributeName);
                }
            }
        }


        public ConditionalElement(DiagramConditionalElementViewModel parent) : base(parent) { }

        /// <summary>
        /// Emits nothing, even though FunctionID reports Condition.
        /// </summary>
        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
        }

        public override void CopyTo(FunctionalElement target)
        {
            // target must be a ConditionalElement, or the cast throws. string.Copy gives the target
            // its own string instance.
            base.CopyTo(target);
            ((ConditionalElement)target).Expression = string.Copy(Expression);
        }

        public override XElement ToXElement(XElement xelement)
        {
            xelement = base.ToXElement(xelement);
            xelement.SetAttributeValue(ExpressionAttributeName, Expression);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            if (xelement.Attribute(ExpressionAttributeName) is XAttribute attribute)
            {
                // Taken verbatim, so an empty attribute gives an empty expression; a missing
                // attribute keeps the current text.
                Expression = attribute.Value;
            }
        }
    }
}
