/*
 * Attributes of a probe on the diagram: a single Name that round-trips through an XML attribute
 * called Name and can be copied onto a functional element.
 */
using Tumbleweed.FunctionalElements;
using System;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    internal class ProbeAttributesViewModel : EntityAttributesViewModel
    {
        #region Public properties

        public static new string TypeNameForPropertiesDialogTitle
        {
            get { return "Щуп"; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    // The owning entity is told before the value changes and this object's
                    // listeners after, both with the XML attribute name rather than the property
                    // name.
                    DiagramEntity.NotifyPropertyChanging(NameXMLAttributeName);
                    name = value;
                    NotifyPropertyChanged(NameXMLAttributeName);
                }
            }
        }

        #endregion

        #region EntityAttributesViewModel implementation

        public ProbeAttributesViewModel(DiagramProbeViewModel parent) :
            base(parent) { }

        #endregion

        #region Public methods

        public virtual void CopyTo(FunctionalElement target)
        {
            target.Name = string.Copy(Name);
        }

        #endregion

        #region EntityAttributesViewModel overrides

        public override XElement ToXElement(XElement xelement)
        {
            xelement = base.ToXElement(xelement);
            xelement.SetAttributeValue(NameXMLAttributeName, Name);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            // A missing attribute leaves Name as it was, empty by default; setting through the
            // property raises the same change notifications as an edit.
            XAttribute xname = xelement.Attribute(NameXMLAttributeName);
            if (xname != null)
            {
                Name = xname.Value;
            }
        }
        #endregion		

        private string name = string.Empty;

        private const string NameXMLAttributeName = "Name";
    }
}
