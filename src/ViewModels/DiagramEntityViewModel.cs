/*
 * Holds a diagram entity's parent link, position, size and separate attributes object, and moves
 * them to and from XML. Create builds the entity through CreateIncomplete. It then makes the
 * attributes object by reflection from the type name MakeFullTypeName derives, passing the entity
 * to that object's constructor. FromXElement runs the base reader, applies ParentId, Left and Top
 * when present, and then rebuilds Attributes from the XML element's name, so that name must be the
 * entity type name. ToXElement writes the same three values after the base writer.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{   
    abstract class DiagramEntityViewModel : DiagramItemViewModelBase
    {
        protected DiagramEntityViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
        }

        /// <summary>
        /// Every setter here raises a notice only when the value differs; ParentId, Left and Top
        /// are announced under the XML attribute name constants, which equal the property names, so
        /// renaming a constant renames the notification too.
        /// </summary>
        public Guid ParentId 
        { 
            get { return this.parentId; } 
            set 
            { 
                if (this.parentId != value) 
                {
                    this.parentId = value;
                    NotifyPropertyChanged(ParentIdAttributeName);
                }

            } 
        }

        public double Left 
        {
            get { return left; }
            set
            {
                if (left != value)
                {
                    left = value;
                    NotifyPropertyChanged(LeftAttributeName);
                }
            }
        }

        public double Top 
        {
            get { return top; }
            set 
            {
                if (top != value)
                {
                    top = value;
                    NotifyPropertyChanged(TopAttributeName);
                }
            }
        }

        public double Width 
        {
            get { return width; }
            set 
            {
                if (width != value)
                {
                    this.width = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }


        public double Height 
        {
            get { return height; }
            set 
            {
                if (height != value)
                {
                    height = value;
                    NotifyPropertyChanged("Height");
                }
            }
        }

        public EntityAttributesViewModel Attributes 
        {
            get { return attributes; } 
            set 
            {
                if (this.attributes != value)
                { 
                    attributes = value; 
                    NotifyPropertyChanged("Attributes"); 
                }
            }
        }

        public static DiagramEntityViewModel Create(string typeName, DiagramViewModel parentDiagram)
        {
            DiagramEntityViewModel result = (DiagramEntityViewModel)CreateIncomplete(typeName, parentDiagram);
            // Type.GetType yields null for a name it cannot resolve and Activator.CreateInstance
            // then throws ArgumentNullException; the attributes type needs a constructor accepting
            // this entity. Example: a type name such as TextBox becomes
            // Tumbleweed.ViewModels.TextBoxAttributesViewModel.
            result.Attributes = (EntityAttributesViewModel)Activator.CreateInstance(Type.GetType(result.MakeFullTypeName(typeName)), result);
            return result;
        }

        public static DiagramEntityViewModel CreateFromDragObject(DragObject dragObject, DiagramViewModel parentDiagram)
        {
            DiagramEntityViewModel result = DiagramEntityViewModel.Create(dragObject.ContentType.Name, parentDiagram);
            // InitializeDragObject can only run after Create, since it is called on the attributes
            // object Create built.
            result.Attributes.InitializeDragObject();
            return result;
        }

        #region //Serialization

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);

            // Parent ID
            XAttribute parentIdAttr = xelement.Attribute(ParentIdAttributeName);
            // A missing ParentId keeps the current value, while a present but malformed one makes
            // new Guid throw FormatException.
            if (parentIdAttr != null)
            {
                ParentId = new Guid(parentIdAttr.Value);
            }

            // Left
            XAttribute leftAttr = xelement.Attribute(LeftAttributeName);
            if (leftAttr != null)
            {
                // Saved with Left.ToString() in the current culture; either decimal separator is
                // read as the current culture's, so a file saved under another culture loads too.
                if (Double.TryParse(Utils.ReplaceNumberDecimalSeparator(leftAttr.Value, CultureInfo.CurrentCulture), out double parsed_left))
                {
                    // An unparsable Left or Top is skipped and the current position stays.
                    Left = parsed_left;
                }
            }

            // Top
            XAttribute topAttr = xelement.Attribute(TopAttributeName);
            if (topAttr != null)
            {
                if (Double.TryParse(Utils.ReplaceNumberDecimalSeparator(topAttr.Value, CultureInfo.CurrentCulture), out double parsed_top))
                {
                    Top = parsed_top;
                }
            }
            // Attributes is rebuilt last, so whatever Create or an earlier load put there is
            // replaced by a fresh object filled only from this element.
            Attributes = (EntityAttributesViewModel)Activator.CreateInstance(Type.GetType(MakeFullTypeName(xelement.Name.ToString())), this);
            Attributes.FromXElement(xelement);           
        }

        protected override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);

            // Parent ID
            if (ParentId != Guid.Empty)
            {
                // Guid.Empty marks no parent and is left out; on reading, the field then keeps its
                // default, which is also Guid.Empty.
                xelement.SetAttributeValue(ParentIdAttributeName, ParentId.ToString());
            }

            // Left and Top are always written, even when 0.
            xelement.SetAttributeValue(LeftAttributeName, Left.ToString());
            xelement.SetAttributeValue(TopAttributeName, Top.ToString());
            return xelement;
        }

        /// <summary>
        /// DiagramFunctionalElementViewModel overrides this to map to
        /// Tumbleweed.FunctionalElements.{typeName} with no suffix.
        /// </summary>
        protected virtual string MakeFullTypeName(string typeName)
        {
            return $"Tumbleweed.ViewModels.{typeName}AttributesViewModel";
        }

        #endregion //Serialization

        #region //Private fields

        private const string ParentIdAttributeName = "ParentId";
        private const string LeftAttributeName = "Left";
        private const string TopAttributeName = "Top";

        /// <summary>
        /// Protected fields let derived classes assign values directly, bypassing the setters'
        /// change notices.
        /// </summary>
        protected Guid parentId;
        protected double left;
        protected double top;
        protected double width;
        protected double height;
        EntityAttributesViewModel attributes;

        #endregion  // Private fields
    }
}
