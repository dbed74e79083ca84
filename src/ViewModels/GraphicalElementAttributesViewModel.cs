/*
 * Adds line color, line thickness index, line type index and fill color to an entity's attributes,
 * with change notices and XML persistence. Each setter first tells DiagramEntity the property is
 * about to change, stores the value, then raises its own notice. FromXElement runs the base
 * reader, then accepts each color either as an integer index for Helpers.Colors.GetBrushByIndex or
 * as a color string. ToXElement always writes the string form, so the index form is only read.
 */
using System.Xml.Linq;
using System.Windows.Media;

using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    abstract class GraphicalElementAttributesViewModel : EntityAttributesViewModel
    {
        private const string LineColorAttributeName     = "LineColor";
        private const string LineThicknessAttributeName = "LineThickness";
        private const string LineTypeAttributeName      = "LineType";
        private const string FillColorAttributeName     = "FillColor";

        private SolidColorBrush lineBrush;
        private int lineThicknessIndex;
        private SolidColorBrush fillBrush;
        private int lineTypeIndex;
     
        public SolidColorBrush LineBrush
        {
            get { return lineBrush; }
            set
            {
                // Brushes compare by reference here, so assigning a new brush of the same color
                // still counts as a change.
                if (lineBrush != value)
                {
                    // DiagramEntity is notified before the field changes and this object after,
                    // the order every setter here keeps.
                    DiagramEntity.NotifyPropertyChanging("LineBrush");
                    lineBrush = value;
                    NotifyPropertyChanged("LineBrush");
                }
            }
        }
        public int LineThicknessIndex
        {
            get { return lineThicknessIndex; }
            set
            {
                if (lineThicknessIndex != value)
                {
                    DiagramEntity.NotifyPropertyChanging("LineThicknessIndex");
                    lineThicknessIndex = value;
                    NotifyPropertyChanged("LineThicknessIndex");
                }
            }
        }
        public SolidColorBrush FillBrush
        {
            get { return fillBrush; }
            set
            {                
                if (fillBrush != value)
                {
                    DiagramEntity.NotifyPropertyChanging("FillBrush");
                    fillBrush = value;
                    NotifyPropertyChanged("FillBrush");
                }
            }
        }
        public int LineTypeIndex
        {
            get { return lineTypeIndex; }
            set
            {
                if (lineTypeIndex != value)
                {
                    DiagramEntity.NotifyPropertyChanging("LineTypeIndex");
                    lineTypeIndex = value;
                    NotifyPropertyChanged("LineTypeIndex");
                }
            }
        }

        public GraphicalElementAttributesViewModel(DiagramGraphicalElementViewModel parent) : base(parent)
        {
            // Defaults go through the setters, so the two brush assignments raise notices during
            // construction; the index assignments raise none, since the fields already hold 0.
            LineBrush = Brushes.Black;
            FillBrush = Brushes.White;
            LineThicknessIndex = 0;
            LineTypeIndex = 0;
        }

        #region //Serialization
        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);                   // Setting the base DiagramItem attributes
            XAttribute xlineColor = xelement.Attribute(LineColorAttributeName);
            // An unreadable color string makes ColorConverter.ConvertFromString throw, which ends
            // this load before thickness, type and fill are read.
            if (xlineColor != null)
            {
                // First, trying to look for the default color
                if (int.TryParse(xlineColor.Value, out int colorIndex))
                {
                    // Example: "3" parses as an integer and is passed as index 3 to
                    // GetBrushByIndex, while any non-integer text goes to ColorConverter.
                    LineBrush = Helpers.Colors.GetBrushByIndex(colorIndex);
                }
                else
                {
                    // Then trying to convert as an RGB string
                    LineBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(xlineColor.Value));
                }
            }

            XAttribute xlineThickness = xelement.Attribute(LineThicknessAttributeName);
            if (xlineThickness != null)
            {
                // A non-integer thickness or type value is ignored and the current index is kept.
                if (int.TryParse(xlineThickness.Value, out int lineThicknessIndex))
                {
                    LineThicknessIndex = lineThicknessIndex;
                }
            }

            XAttribute xlineType = xelement.Attribute(LineTypeAttributeName);
            if (xlineType != null)
            {
                if (int.TryParse(xlineType.Value, out int lineTypeIndex))
                {
                    LineTypeIndex = lineTypeIndex;
                }
            }

            XAttribute xfillColor = xelement.Attribute(FillColorAttributeName);
            if (xfillColor != null) 
            {
                // Same as above
                if (int.TryParse(xfillColor.Value, out int colorIndex))
                {
                    FillBrush = Helpers.Colors.GetBrushByIndex(colorIndex);
                }
                else
                {
                    FillBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(xfillColor.Value));
                }
            }       
        }

        public override XElement ToXElement(XElement xelement)
        {
            // The base writes its attributes first into the same element this method adds to and
            // returns.
            xelement = base.ToXElement(xelement);
            // Color.ToString gives the #AARRGGBB form, for example #FF000000 for black, which
            // fails int.TryParse on reading and is parsed back through ColorConverter.
            xelement.SetAttributeValue(LineColorAttributeName, LineBrush.Color.ToString());
            xelement.SetAttributeValue(LineThicknessAttributeName, LineThicknessIndex.ToString());
            xelement.SetAttributeValue(LineTypeAttributeName, LineTypeIndex.ToString());
            xelement.SetAttributeValue(FillColorAttributeName, FillBrush.Color.ToString());
            return xelement;
        }
        #endregion    //Serialization
    }
}
