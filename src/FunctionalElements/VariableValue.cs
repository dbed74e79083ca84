/*
 * Abstract base for blocks that read a Variable. ReferencedVariable holds the link, and Value and
 * NameOfReferencedVariable pass through the variable's data or return empty strings when there is
 * no link. XML stores only the variable's entity Id, and FromXElement records it in
 * GuidOfReferencedVariable without setting ReferencedVariable. ToBytecode writes the linked
 * variable's index as a short.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class VariableValue : FunctionalElement
    {
        private Variable referencedVariable;
        private Guid guidOfReferencedVariable = Guid.Empty;

        private const string XMLAttributeNameForReferencedVariableId = "VariableID";

        public Variable ReferencedVariable
        {
            get => referencedVariable;
            set
            {
                if (referencedVariable != value)
                {
                    referencedVariable = value;
                    // Validity follows the link, so a null link makes the entity invalid. Both
                    // names are notified because NameOfReferencedVariable is derived from the
                    // link.
                    DiagramEntity.IsInvalid = referencedVariable == null;
                    NotifyPropertyChanged("ReferencedVariable");
                    NotifyPropertyChanged("NameOfReferencedVariable");
                }
            }
        }

        public bool IsAssociated => ReferencedVariable != null;
        public string Value => IsAssociated ? ReferencedVariable.Value : string.Empty;
        public string NameOfReferencedVariable => IsAssociated ? ReferencedVariable.Name : string.Empty;
        public Guid GuidOfReferencedVariable => guidOfReferencedVariable;

        public VariableValue(DiagramVariableValueViewModel parent) : base(parent)
        {
        }

        #region XML Сериализация
        public override void CopyTo(FunctionalElement target)
        {
            // The link is assigned directly rather than through AssociateWithValue, so the
            // variable's References does not gain the target.
            base.CopyTo(target);
            ((VariableValue)target).ReferencedVariable = ReferencedVariable;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            // The Guid is reset first so that an element loaded again without the attribute does
            // not keep an earlier one. Malformed text makes the Guid constructor throw
            // FormatException.
            guidOfReferencedVariable = Guid.Empty;
            XAttribute attribute = xelement.Attribute(XMLAttributeNameForReferencedVariableId);
            if (attribute != null)
            {
                guidOfReferencedVariable = new Guid(attribute.Value);
            }
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            // An unlinked value writes no attribute, so it loads back as Guid.Empty.
            if (ReferencedVariable != null)
            {
                xelement.SetAttributeValue(XMLAttributeNameForReferencedVariableId, ReferencedVariable.DiagramEntity.Id.ToString());
            }
            return xelement;
        }
        #endregion

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // This requires a linked variable; when ReferencedVariable is null, the line throws
            // NullReferenceException.
            bytecode.Add((short)ReferencedVariable.IndexOfVariableForBytecode);
        }
    }
}
