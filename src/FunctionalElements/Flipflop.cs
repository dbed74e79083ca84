/*
 * Base for flip-flop blocks. It keeps a boolean initial state and carries it through copying and
 * XML save and load. The setter announces the change to the diagram entity before assigning and
 * notifies after, the same order Name uses.
 */
using System.Xml.Linq;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    abstract internal class Flipflop : FunctionalElement
    {
        private bool initialState;

        public bool InitialState
        {
            get { return initialState; }
            set
            {
                if (initialState != value)
                {
                    // Raised before assignment, so a listener still sees the old value at this
                    // point.
                    DiagramEntity.NotifyPropertyChanging("InitialState");
                    initialState = value;
                    NotifyPropertyChanged("InitialState");
                }
            }
        }
        public Flipflop(DiagramFlipflopViewModel parent) : base(parent)
        {
        }

        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((Flipflop) target).InitialState = InitialState;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);

            xelement.SetAttributeValue("InitialState", InitialState);

            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            // A missing attribute keeps the current state, which is false for a new block. A value
            // that is not "true" or "false" makes bool.Parse throw.
            var xed = xelement.Attribute("InitialState");

            if (xed != null)
            {
                InitialState = bool.Parse(xed.Value);
            }
        }
    }
}
