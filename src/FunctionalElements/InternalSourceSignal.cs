/*
 * Models an internal input that reads from one InternalSinkSignal. The reference is held in
 * associatedOutput and mirrored by a Guid. XML saves and loads only that Guid, and this class does
 * not turn it back into a reference. While unlinked, the input is marked invalid and reports 0 for
 * the output and diagram numbers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Tumbleweed.FunctionalElements
{
    sealed class InternalSourceSignal
        : SourceSignal
    {
        public const string AttributeNameForInternalSinkSignalId = "InternalSinkSignalId";
        /// <summary>
        /// Holds the link Guid read from XML until the reference is resolved; Guid.Empty means
        /// never linked. It is kept when the output is removed, so Undo links the input again.
        /// </summary>
        private Guid associatedOutputGuid = Guid.Empty;
        private InternalSinkSignal? associatedOutput;
        public static string TypeNameForLibrary => "Внутренний вход";
        public static string TypeNameForPropertiesDialogTitle => "Внутренний вход";

        public static string HelpTopic => "vnutrennij_vkhod.htm";
        public override Helpers.Bytecode.FunctionID FunctionID => Helpers.Bytecode.FunctionID.None;

        public InternalSinkSignal? AssociatedOutput
        {
            get => associatedOutput;
            set
            {
                // Assigning the output already held raises no notifications.
                if (associatedOutput != value)
                {
                    associatedOutput = value;
                    if (value == null)
                    {
                        DiagramEntity.IsInvalid = true;
                    }
                    else
                    {
                        associatedOutputGuid = value.DiagramEntity.Id;
                        DiagramEntity.IsInvalid = false;
                    }
                    NotifyPropertyChanged(nameof(AssociatedOutput));
                    // NumberOfInternalOutput, NumberOfDiagram and AssociatedOutputId are all
                    // derived from the link, so each gets a notification when the link changes.
                    NotifyPropertyChanged(nameof(NumberOfInternalOutput));
                    NotifyPropertyChanged(nameof(NumberOfDiagram));
                    NotifyPropertyChanged(nameof(AssociatedOutputId));
                }
            }
        }

        public int NumberOfInternalOutput => associatedOutput != null ? associatedOutput.NumberOfInternalOutput : 0;
        public int NumberOfDiagram => associatedOutput != null ? associatedOutput.NumberOfDiagram : 0;
        public Guid AssociatedOutputId => associatedOutputGuid;

        public InternalSourceSignal(ViewModels.DiagramInternalSourceSignalViewModel parent) :
            base(parent)
        {
            DiagramEntity.IsInvalid = true;
            ElementIndex = 0;
        }

        public bool IsAssociated => associatedOutput != null;

        public override void CopyTo(FunctionalElement target)
        {
            // The target is pointed at the same output through its setter; the output's own
            // AssociatedInputs list is not changed here.
            base.CopyTo(target);
            ((InternalSourceSignal)target).AssociatedOutput = associatedOutput;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            // With no output set, no link attribute is written, so reading the element back gives
            // Guid.Empty even if a Guid was still held.
            if (associatedOutput != null)
            {
                xelement.SetAttributeValue(AttributeNameForInternalSinkSignalId, associatedOutput.DiagramEntity.Id.ToString());
            }
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            // The Guid is reset first so that a missing attribute means unlinked rather than
            // keeping an earlier value; new Guid throws FormatException on malformed text.
            associatedOutputGuid = Guid.Empty;

            XAttribute? xAttr;
            xAttr = xelement.Attribute(AttributeNameForInternalSinkSignalId);
            if (xAttr != null)
            {
                associatedOutputGuid = new Guid(xAttr.Value);
            }
            IndexForBytecode = InvalidIndexForBytecode;
        }
    }
}
