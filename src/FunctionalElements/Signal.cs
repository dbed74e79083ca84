/*
 * Base for signal blocks, which link a diagram element to an entry in the project's signal list by
 * element index. A linked block saves that entry's current name and ID. An unlinked block (-1)
 * saves the ShortName and SignalID it kept from its last load, or the constructor defaults.
 * Loading resolves the saved ID through the signal list for this block's type, and each index
 * change reruns the check of all signals.
 */
using System.Windows;
using System.Xml.Linq;
using Tumbleweed.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    abstract internal class Signal : FunctionalElement
    {
        public const string ShortNameXMLAttributeName = "ShortName";
        public const string SignalIDXMLAttributeName = "SignalID";
        public const string SignalXMLElementName = "Signal";

        /// <summary>
        /// -1 means the block is not linked to any signal in the list.
        /// </summary>
        private int elementIndex = -1;

        public int ElementIndex
        {
            get { return elementIndex; }
            set
            {
                if (elementIndex != value)
                {
                    DiagramEntity.NotifyPropertyChanging("ElementIndex");
                    elementIndex = value;
                    NotifyPropertyChanged("ElementIndex");
                    // This command also runs for the change made while loading, and it targets
                    // Application.Current.MainWindow.
                    ProjectEditorPage.AnewCheckAllSignals.Execute(null, Application.Current.MainWindow);
                }
            }
        }

        /// <summary>
        /// Holds the ShortName and SignalID from the last load, initially an empty name and ID -1.
        /// It is read only when saving an unlinked block.
        /// </summary>
        XElement xelement;

        protected Signal(DiagramSignalViewModel parent) : base(parent)
        {
            xelement = new XElement(SignalXMLElementName);
            xelement.SetAttributeValue(ShortNameXMLAttributeName, "");
            xelement.SetAttributeValue(SignalIDXMLAttributeName, -1);
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);

            if (ElementIndex == -1)
            {
                // When unlinked, the block writes back whatever ShortName and SignalID it was
                // loaded with, so data from the file survives a save; an attribute the file lacked
                // is written as the empty name or ID -1.
                xelement.SetAttributeValue(ShortNameXMLAttributeName, (string?)this.xelement.Attribute(ShortNameXMLAttributeName) ?? "");
                xelement.SetAttributeValue(SignalIDXMLAttributeName, (string?)this.xelement.Attribute(SignalIDXMLAttributeName) ?? "-1");
            }
            else
            {
                // Both values are looked up in the list at each save, so a renamed signal is saved
                // under its new name.
                xelement.SetAttributeValue(ShortNameXMLAttributeName, SignalListViewModel.GetSignalByElementIndex(ElementIndex).Name);
                xelement.SetAttributeValue(SignalIDXMLAttributeName, SignalListViewModel.GetSignalByElementIndex(ElementIndex).SignalID);
            }

            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            // The XElement copy constructor makes a deep copy, detached from the document being
            // loaded.
            this.xelement = new XElement(xelement);

            var xed = xelement.Attribute(SignalIDXMLAttributeName);

            if (xed != null)
            {
                // int.Parse throws on a non-numeric ID.
                int id = int.Parse(xed.Value);

                SignalListViewModel.Signal signal = SignalListViewModel.GetSignalByTypeAndID(id, GetType());
                // If the lookup returns DefaultSignal, the raw ID becomes the index; otherwise the
                // found signal's index is used. Example: ID 12 matching a signal at index 4 gives
                // ElementIndex 4.
                ElementIndex = (signal == SignalListViewModel.DefaultSignal) ? id : signal.ElementIndex;
            }
        }
    }
}
