/*
 * Abstract base for named diagram variables, which keeps their starting and current values as text
 * and tracks the VariableValue blocks that read them. AssociateWithValue and the two Disassociate
 * methods keep both sides in step: the References list here and each value's ReferencedVariable.
 * DiagramEntity.IsInvalid becomes true when References is emptied. The Name setter rejects names
 * the device already counts, and InitializeDragObject and SetUniqueNameCopy rely on that check to
 * choose a free name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class Variable : FunctionalElement
    {
        protected const string InitialValueXMLAttributeName = "InitialValue";
        private const string IndexOfVariableXMLAttributeName = "VariableIndex";
        private const string defaultName = "Переменная";

        private string initialValue = string.Empty;
        private string currentValue = string.Empty;

        public ObservableCollection<VariableValue> References { get; private set; } = new ObservableCollection<VariableValue>();
        public bool IsAssociated { get => References.Count != 0; }

        public string InitialValue
        {
            get
            {
                return initialValue;
            }
            set
            {
                if (initialValue != value)
                {
                    DiagramEntity.NotifyPropertyChanging(InitialValueXMLAttributeName);
                    initialValue = value;
                    NotifyPropertyChanged(InitialValueXMLAttributeName);
                }
            }
        }

        public string Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                if (currentValue != value)
                {
                    currentValue = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// This member hides the base Name with new, so the uniqueness check applies only to
        /// assignments made through a Variable-typed reference. Assignments through a
        /// FunctionalElement reference skip it.
        /// </summary>
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                // The device is asked how many variables carry the new name. A positive count
                // throws ArgumentException and leaves the name unchanged.
                if (DiagramEntity.Diagram.Device.GetVariableCount(value) > 0)
                {
                    throw new ArgumentException("Такая переменная уже есть. Выберите другое имя.");
                }
                base.Name = value;
            }
        }

        /// <summary>
        /// The index is stored in XML as an int but cast to short for bytecode, both here and in
        /// VariableValue. In an unchecked context, 40000 would become -25536.
        /// </summary>
        public int IndexOfVariableForBytecode;

        public Variable(DiagramVariableViewModel parent) : base(parent)
        {
            // A new variable has no readers yet, so it starts out invalid.
            DiagramEntity.IsInvalid = true;
        }

        public override void InitializeDragObject()
        {
            // For example, the existing names Переменная1, Переменная3 and Счётчик give the
            // occupied indices {1, 3}, so the new name is Переменная4; gaps are not reused.
            int index = FindFirstFreeID();
            Name = string.Format("{0}{1}", defaultName, index);
        }

        public void AssociateWithValue(VariableValue value)
        {
            // Matching by entity Id rather than by instance also removes a different object that
            // stands for the same diagram entity, so no entity is listed twice.
            VariableValue item = References.FirstOrDefault(item => item.DiagramEntity.Id == value.DiagramEntity.Id);
            if (item != null)
            {
                References.Remove(item);
            }
            // The value is first detached from its previous variable, which may be this one. Then
            // the back-reference and the list entry are set, and the variable is marked valid.
            value.ReferencedVariable?.DisassociateFromValue(value);
            value.ReferencedVariable = this;
            References.Add(value);
            DiagramEntity.IsInvalid = false;
        }

        public void DisassociateFromValue(VariableValue value)
        {
            value.ReferencedVariable = null;
            References.Remove(value);
            // The variable becomes invalid again once its last reader is removed.
            DiagramEntity.IsInvalid = !IsAssociated;
        }

        public void DisassociateFromAllValues()
        {
            // Setting ReferencedVariable does not touch References, so the loop can clear the
            // back-references while iterating, before the list is emptied.
            foreach (VariableValue associatedValue in References)
            {
                associatedValue.ReferencedVariable = null;
            }
            References.Clear();
            DiagramEntity.IsInvalid = true;
        }

        public void SetUniqueNameCopy()
        {
            bool created = false;
            string tempName = Name;
            // Each round appends the suffix once more, giving X-копия and then X-копия-копия; the
            // plain name is never retried. Only ArgumentException is caught. If the text reaches
            // 1024 characters before a name is accepted, Name stays as it was.
            do
            {
                tempName += "-копия";
                try
                {
                    Name = tempName;
                    created = true;
                }
                catch (ArgumentException)
                {
                }
            } while (!created && tempName.Length < 1024);
        }

        #region ------ XML Сериализация ------
        public override void CopyTo(FunctionalElement target)
        {
            // The target gets its own collection holding the same VariableValue objects, and their
            // ReferencedVariable is left unchanged. Value is set before InitialValue.
            base.CopyTo(target);
            ((Variable)target).References = new ObservableCollection<VariableValue>(this.References);
            ((Variable)target).Value = Value;
            ((Variable)target).InitialValue = InitialValue;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            xelement.SetAttributeValue(IndexOfVariableXMLAttributeName, IndexOfVariableForBytecode);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute attribute = xelement.Attribute(IndexOfVariableXMLAttributeName);
            if (attribute != null)
            {
                // int.Parse throws on text that is not an integer. A missing attribute keeps the
                // current index.
                IndexOfVariableForBytecode = int.Parse(attribute.Value);
            }
        }
        #endregion

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            bytecode.Add((short)IndexOfVariableForBytecode);
        }

        private int FindFirstFreeID()
        {
            // Only names that start with the default prefix and are followed by an integer count,
            // such as Переменная12. Names like Переменная alone or Переменная12a are skipped, and
            // when nothing matches the result is 1.
            List<string> variables = DiagramEntity.Diagram.Device.Variables.Select(value => (value.Attributes as Variable).Name).ToList();
            List<int> occupiedIndices = new List<int>();

            foreach (string variable in variables)
            {
                int value;
                if (variable.StartsWith(defaultName) && int.TryParse(variable.Substring(defaultName.Length), out value))
                {
                    occupiedIndices.Add(value);
                }
            }

            if (occupiedIndices.Count != 0)
            {
                return occupiedIndices.Max() + 1;
            }
            else
            {
                return 1;
            }
        }
    }
}
