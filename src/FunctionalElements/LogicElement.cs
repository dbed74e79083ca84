/*
 * Base for logic elements, adding a display symbol and an inverted-output flag to
 * FunctionalElement. Only IsInverseOutput is copied and saved to XML; FunctionSymbol is neither,
 * and the subclasses shown set it in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

#nullable enable

namespace Tumbleweed.FunctionalElements
{
    internal abstract class LogicElement :
        FunctionalElement
    {
        private string functionSymbol = string.Empty;
        private bool isInverseOutput;

        public string FunctionSymbol
        {
            get => functionSymbol;
            set
            {
                if (functionSymbol != value)
                {
                    functionSymbol = value;
                    NotifyPropertyChanged(nameof(FunctionSymbol));
                }
            }
        }

        public bool IsInverseOutput
        {
            get => isInverseOutput;
            set
            {
                if (isInverseOutput != value)
                {
                    // The changing notice goes out before the value is stored; FunctionSymbol's
                    // setter sends none.
                    DiagramEntity.NotifyPropertyChanging(nameof(IsInverseOutput));
                    isInverseOutput = value;
                    NotifyPropertyChanged(nameof(IsInverseOutput));
                }
            }
        }

        protected LogicElement(ViewModels.DiagramLogicElementViewModel parent) :
            base(parent)
        { }

        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((LogicElement)target).IsInverseOutput = IsInverseOutput;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            // The bool is written as "true" or "false". On load, bool.Parse accepts either case
            // and throws on other text, and a missing attribute leaves the flag unchanged.
            xelement.SetAttributeValue("IsInverseOutput", IsInverseOutput);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute? xAttr = xelement.Attribute("IsInverseOutput");
            if (xAttr != null)
            {
                IsInverseOutput = bool.Parse(xAttr.Value);
            }
        }
    }
}
