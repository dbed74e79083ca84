/*
 * Models an internal output that can feed any number of InternalSourceSignal inputs. The link is
 * kept on both sides: this object holds the list of inputs and each input holds a reference back,
 * and the Associate and Disassociate methods change both together and raise change notifications.
 * DiagramEntity.IsInvalid is true while no input is linked. Only the output and diagram numbers go
 * to XML here; the inputs save the link by storing this element's Id. The function ID is None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace Tumbleweed.FunctionalElements
{
    sealed class InternalSinkSignal
        : SinkSignal
    {
        public const string DefaultName = "Сигнал";
        public const string AttributeNameForNumberOfInternalOutput = "OutputNo";
        public const string AttributeNameForNumberOfDiagram = "DiagramNo";
        private int numberOfInternalOutput;
        private int numberOfDiagram;
        public List<InternalSourceSignal> AssociatedInputs { get; private set; } = [];
        public static string TypeNameForLibrary => "Внутренний выход";
        public static string TypeNameForPropertiesDialogTitle => "Внутренний выход";

        public static string HelpTopic => "vnutrennij_vykhod.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.None;

        public int NumberOfInternalOutput
        {
            get => numberOfInternalOutput;
            set
            {
                if (numberOfInternalOutput != value)
                {
                    numberOfInternalOutput = value;
                    NotifyPropertyChanged(nameof(NumberOfInternalOutput));
                }
            }
        }

        public int NumberOfDiagram
        {
            get => numberOfDiagram;
            set
            {
                if (numberOfDiagram != value)
                {
                    numberOfDiagram = value;
                    NotifyPropertyChanged(nameof(NumberOfDiagram));
                }
            }
        }

        public InternalSinkSignal(ViewModels.DiagramInternalSinkSignalViewModel parent) :
            base(parent)
        {
            // A new output starts with the default name, with element index 0, and marked invalid
            // until an input is linked.
            FullName = DefaultName;
            DiagramEntity.IsInvalid = true;
            ElementIndex = 0;
        }

        public void AssociateWithInput(InternalSourceSignal input)
        {
            // Inputs are matched by DiagramEntity.Id rather than by reference, so a second object
            // with the same Id replaces the first instead of adding a duplicate.
            InternalSourceSignal? oldInput = AssociatedInputs.Find(item => item.DiagramEntity.Id == input.DiagramEntity.Id);
            if (oldInput != null)
            {
                AssociatedInputs.Remove(oldInput);
            }

            // An input linked elsewhere is first dropped by its current output, which may be this
            // one; in that case IsInvalid can be set true briefly and is set false again below.
            if (input.AssociatedOutput != null)
            {
                input.AssociatedOutput.DisassociateFromInput(input);
            }

            // The input's setter also records this element's Id as its link Guid and marks the
            // input valid.
            input.AssociatedOutput = this;
            AssociatedInputs.Add(input);

            DiagramEntity.IsInvalid = false;
            NotifyPropertyChanged(nameof(AssociatedInputs));
        }

        public void DisassociateFromInput(InternalSourceSignal input)
        {
            input.AssociatedOutput = null;
            AssociatedInputs.Remove(input);
            // Validity follows the remaining count: with two inputs linked, removing one leaves
            // this output valid, and removing the last marks it invalid.
            DiagramEntity.IsInvalid = !IsAssociated;
            NotifyPropertyChanged(nameof(AssociatedInputs));
        }

        public void DisassociateFromAllInputs()
        {
            // Clearing each input's back reference through its setter also marks that input
            // invalid.
            foreach (var input in AssociatedInputs)
            {
                input.AssociatedOutput = null;
            }
            AssociatedInputs.Clear();
            DiagramEntity.IsInvalid = true;
            NotifyPropertyChanged(nameof(AssociatedInputs));
        }

        public bool IsAssociated => AssociatedInputs.Any();

        public override void CopyTo(FunctionalElement target)
        {
            // The copy receives a list of its own with the same linked inputs, so a link made or
            // removed on one object leaves the other's list as it was.
            base.CopyTo(target);
            ((InternalSinkSignal)target).NumberOfInternalOutput = numberOfInternalOutput;
            ((InternalSinkSignal)target).NumberOfDiagram = numberOfDiagram;
            ((InternalSinkSignal)target).AssociatedInputs = new List<InternalSourceSignal>(AssociatedInputs);
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            xelement.SetAttributeValue(AttributeNameForNumberOfInternalOutput, numberOfInternalOutput);
            xelement.SetAttributeValue(AttributeNameForNumberOfDiagram, numberOfDiagram);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute? xAttr;
            xAttr = xelement.Attribute(AttributeNameForNumberOfInternalOutput);
            if (xAttr != null)
            {
                // int.Parse throws on text that is not a whole number; a missing attribute keeps
                // the current value.
                NumberOfInternalOutput = int.Parse(xAttr.Value);
            }

            xAttr = xelement.Attribute(AttributeNameForNumberOfDiagram);
            if (xAttr != null)
            {
                NumberOfDiagram = int.Parse(xAttr.Value);
            }

            // A loaded element starts with no valid bytecode index.
            IndexForBytecode = InvalidIndexForBytecode;
        }
    }
}
