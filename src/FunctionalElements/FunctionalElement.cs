/*
 * Root model of every diagram block. It holds the name, notes and compile index that all blocks
 * share, saves and loads them as XML attributes, and writes the common header of each compiled
 * record. Subclasses extend ToBytecode, CopyTo and the XML methods, calling the base first, so the
 * shared data precedes their own. InitializeForCompiler clears the three-state mark and the index
 * before a compile pass.
 */
using System.Xml.Linq;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    abstract internal class FunctionalElement : EntityAttributesViewModel
    {
        /// <summary>
        /// -1 marks a block with no record position yet; it is the initial value and the one
        /// InitializeForCompiler restores.
        /// </summary>
        protected const int InvalidIndexForBytecode = -1;

        /// <summary>
        /// Unknown is 0, so a FunctionArgument whose DataType is never set reads as Unknown.
        /// </summary>
        public enum DataType { Unknown = 0, Boolean = 1, Integer = 2, Real = 3, Function = 4 };

        /// <summary>
        /// Two input references in an element record, 6 bytes each as Bytecode.Add(FunctionArgument)
        /// writes them.
        /// </summary>
        public static class StatesOfReferences
        {
            public static int SizeOf() => 2 * 6;
        }

        /// <summary>
        /// One input reference: the feeding block's compile index, which of its outputs is used,
        /// and the data type carried.
        /// </summary>
        public class FunctionArgument
        {
            public int ElementIndexForBytecode;
            public int OutputIndex;
            public DataType DataType;
        }

        public abstract FunctionID FunctionID { get; }

        /// <summary>
        /// Static members are not overridden. The base-class log line in ToBytecode therefore reads
        /// this empty value for every block, even where a subclass declares its own.
        /// </summary>
        public static string TypeNameForLibrary
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The same constant names both the XML attribute and the property-change notifications.
        /// </summary>
        const string NameXMLAttributeName = "Name";

        private string name = string.Empty;

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    DiagramEntity.NotifyPropertyChanging(NameXMLAttributeName);
                    name = value;
                    NotifyPropertyChanged(NameXMLAttributeName);
                }
            }
        }

        /// <summary>
        /// Null means no notes. The setter turns "" into null, so setting "" on null notes still
        /// raises the events once. ToXElement then drops the attribute, because SetAttributeValue
        /// with null removes it.
        /// </summary>
        private string notes;

        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    DiagramEntity.NotifyPropertyChanging(NotesXMLAttributeName);

                    if (value == string.Empty)
                    {
                        notes = null;
                    }
                    else
                    {
                        notes = value;
                    }

                    NotifyPropertyChanged(NotesXMLAttributeName);
                }
            }
        }

        const string NotesXMLAttributeName = "Notes";

        const string IndexXMLAttributeName = "Index";

        private enum MarkValueType { Unmarked = 0, TemporaryMark, PermanentMark };
        private MarkValueType mark = MarkValueType.Unmarked;

        /// <summary>
        /// Record position in compiled output. It is saved as the Index attribute and read back on
        /// load.
        /// </summary>
        public int IndexForBytecode = InvalidIndexForBytecode;

        protected FunctionalElement(DiagramFunctionalElementViewModel parent) : base(parent)
        {
        }

        public void Unmark() { mark = MarkValueType.Unmarked; }
        public void SetPermanentMark() { mark = MarkValueType.PermanentMark; }
        public void SetTemporaryMark() { mark = MarkValueType.TemporaryMark; }

        public bool IsUnmarked() { return mark == MarkValueType.Unmarked; }
        public bool HasPermanentMark() { return mark == MarkValueType.PermanentMark; }
        public bool HasTemporaryMark() { return mark == MarkValueType.TemporaryMark; }

        public virtual void ToBytecode(Bytecode bytecode, System.Collections.Generic.IList<FunctionArgument> functionArguments)
        {
            // Example: a block at index 3 named K1 logs "3__'K1'_Addition", with an empty type
            // name between the underscores.
            Log.Logger.Debug(IndexForBytecode + "_" + TypeNameForLibrary + "_'" + Name + "'_" + FunctionID);
            // Every record starts with this common part keyed by FunctionID. Subclasses append
            // their fields after this call, so the order of their writes defines the layout.
            bytecode.AddCommonPart(FunctionID);
        }

        public void InitializeForCompiler()
        {
            Unmark();
            IndexForBytecode = InvalidIndexForBytecode;
        }

        public virtual void CopyTo(FunctionalElement target)
        {
            target.Name = string.Copy(Name);
            // Null is handled separately because string.Copy throws ArgumentNullException on null.
            if (Notes == null)
            {
                target.Notes = null;
            }
            else
            {
                target.Notes = string.Copy(Notes);
            }
        }

        public override XElement ToXElement(XElement xelement)
        {
            // The element returned by the base call is the one the three attributes are added to
            // and returned.
            xelement = base.ToXElement(xelement);

            xelement.SetAttributeValue(NameXMLAttributeName, Name);
            xelement.SetAttributeValue(NotesXMLAttributeName, Notes);
            // The index is stored as text, for example "-1" for a block never compiled.
            xelement.SetAttributeValue(IndexXMLAttributeName, IndexForBytecode.ToString());

            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            // Each attribute is optional: a missing one keeps the current value, so a fresh block
            // keeps an empty name, null notes and index -1.
            var xed = xelement.Attribute(NameXMLAttributeName);

            if (xed != null)
            {
                Name = xed.Value;
            }

            xed = xelement.Attribute(NotesXMLAttributeName);

            if (xed != null)
            {
                Notes = xed.Value;
            }

            xed = xelement.Attribute(IndexXMLAttributeName);

            if (xed != null)
            {
                // int.Parse throws on non-numeric text, which stops loading this element.
                IndexForBytecode = int.Parse(xed.Value);
            }
        }
    }
}
