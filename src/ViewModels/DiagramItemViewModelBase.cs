/*
 * Base for every diagram item view model. It gives each item a Guid, a z-order and selection and
 * invalid flags with change notification, plus a separate event raised before a property changes.
 * To save, each subclass builds its own named element and passes it to the protected ToXElement,
 * which adds Id and ZIndex; to load, FromXElement reads those two back and subclasses extend it.
 * Create maps an element name to a view model type by reflection, constructs the item with the
 * diagram and then loads it from the element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    internal abstract class DiagramItemViewModelBase : INotifyPropertyChanged
    {
        private const string IdAttributeName = "Id";
        private const string ZIndexAttributeName = "ZIndex";

        public event EventHandler<DiagramItemPropertyChangingEventArgs> DiagramItemPropertyChangingEvent;

        /// <summary>
        /// Raises DiagramItemPropertyChangingEvent, and setters call it before assigning; with no
        /// argument, the calling member's name is passed.
        /// </summary>
        public void NotifyPropertyChanging([CallerMemberName] string propertyName = null)
        {
            OnDiagramItemPropertyChangingEvent(new DiagramItemPropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// The constructor assigns a fresh Guid, and FromXElement overwrites it with the saved one,
        /// which connections then use to find their ends.
        /// </summary>
        public Guid Id;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected int zindex;

        public int ZIndex
        {
            get { return zindex; }
            set
            {
                if (zindex != value)
                {
                    zindex = value;
                    // The constant matches the property name, so bindings to ZIndex see the
                    // change.
                    NotifyPropertyChanged(ZIndexAttributeName);
                }
            }
        }

        private DiagramViewModel diagram;
        public DiagramViewModel Diagram
        {
            get { return diagram; }
            set
            {
                if (diagram != value)
                {
                    diagram = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isInvalid;
        public bool IsInvalid
        {
            get { return _isInvalid; }
            set
            {
                if (_isInvalid != value)
                {
                    _isInvalid = value;
                    NotifyPropertyChanged();
                }
            }
        }

        protected DiagramItemViewModelBase(DiagramViewModel parentDiagram)
        {
            Id = Guid.NewGuid();
            Diagram = parentDiagram;
        }

        /// <summary>
        /// Adds Id and ZIndex to an element that a subclass has already named and filled, and
        /// returns that same element.
        /// </summary>
        protected virtual XElement ToXElement(XElement xelement)
        {
            xelement.SetAttributeValue(IdAttributeName, Id.ToString());
            xelement.SetAttributeValue(ZIndexAttributeName, ZIndex.ToString());
            return xelement;
        }

        public abstract XElement ToXElement();

        public virtual void FromXElement(XElement xelement)
        {
            XAttribute attribute;

            attribute = xelement.Attribute(IdAttributeName);
            if (attribute != null)
            {
                // A missing Id keeps the new Guid, and a malformed one makes new Guid throw a
                // FormatException.
                Id = new Guid(attribute.Value);
            }

            attribute = xelement.Attribute(ZIndexAttributeName);
            int zindex;
            // A missing or unparsable ZIndex keeps the current value.
            if (attribute != null && int.TryParse(attribute.Value, out zindex))
            {
                ZIndex = zindex;
            }
        }

        /// <summary>
        /// Maps the XML names of variable references to the view model name they share with the
        /// variables themselves.
        /// </summary>
        private static readonly Dictionary<string, string> namesOfDiagramItems = new Dictionary<string, string>
        {
            { "BooleanVariableReference", "BooleanVariable" },
            { "RealVariableReference", "RealVariable" },
            { "IntegerVariableReference", "IntegerVariable" }
        };

        protected static string GetItemName(string name)
        {
            string itemName;
            if (!namesOfDiagramItems.TryGetValue(name, out itemName))
            {
                itemName = name;
            }
            return itemName;
        }

        public static DiagramItemViewModelBase CreateIncomplete(string name, DiagramViewModel parentDiagram)
        {
            string itemName = GetItemName(name);

            // For example, AndGate resolves to DiagramAndGateViewModel and
            // BooleanVariableReference to DiagramBooleanVariableViewModel. The type needs a public
            // constructor that takes the diagram, and an unknown name throws
            // UnsupportedElementName.
            var type = Type.GetType("Tumbleweed.ViewModels." + "Diagram" + itemName + "ViewModel");

            if (type != null) return (DiagramItemViewModelBase)Activator.CreateInstance(type, parentDiagram);
            throw new DiagramViewModel.UnsupportedElementName(itemName);
        }

        public static DiagramItemViewModelBase Create(XElement xelement, DiagramViewModel parentDiagram)
        {
            var item = CreateIncomplete(xelement.Name.ToString(), parentDiagram);

            // The item exists and has its Diagram before loading, so FromXElement overrides can
            // use the diagram, as connections do to find their ends.
            item?.FromXElement(xelement);

            return item;
        }

        protected virtual void OnDiagramItemPropertyChangingEvent(DiagramItemPropertyChangingEventArgs e)
        {
            EventHandler<DiagramItemPropertyChangingEventArgs> handler = DiagramItemPropertyChangingEvent;
            handler?.Invoke(this, e);
        }
    }
}
