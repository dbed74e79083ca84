/*
 * Adds text color, font size, font name and bold, italic and underline flags to the graphical
 * attributes, with the same notice order and XML persistence as its base. Each setter tells
 * DiagramEntity of the pending change before storing the value, then raises its own notice. The
 * constructor also builds FontNameList from the installed font families. FromXElement and
 * ToXElement call the base first and then handle the six text attributes. On reading, any
 * attribute that is missing or unparsable is skipped.
 */
using System.Xml.Linq;
using System.Globalization;
using System.Collections.Generic;

using System.Windows.Media;

using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    internal sealed class TextBoxAttributesViewModel : GraphicalElementAttributesViewModel
    {
        private const string TextColorAttributeName     = "TextColor";
        private const string FontSizeAttributeName      = "FontSize";
        private const string FontNameAttributeName      = "FontName";
        private const string IsBoldAttributeName        = "IsBold";
        private const string IsItalicAttributeName      = "IsItalic";
        private const string IsUnderlineAttributeName   = "IsUnderline";

        private SolidColorBrush textBrush;
        private double fontSize;
        private string fontName;
        private bool isBold;
        private bool isItalic;
        private bool isUnderline;

        public static string TypeNameForPropertiesDialogTitle => "Надпись";

        public SolidColorBrush TextBrush
        {
            get { return textBrush; }
            set
            {
                // Brush comparison is by reference, so a new brush of the same color still raises
                // both notices.
                if (textBrush != value)
                {
                    DiagramEntity.NotifyPropertyChanging("TextBrush");
                    textBrush = value;
                    // TextBrush is announced as TextBrush while its XML attribute is TextColor;
                    // the other text properties use their attribute-name constants, which equal
                    // their property names.
                    NotifyPropertyChanged(name: "TextBrush");
                }
            }
        }

        public double FontSize
        {
            get { return fontSize; }
            set
            {
                if (fontSize != value)
                {
                    DiagramEntity.NotifyPropertyChanging(FontSizeAttributeName);
                    fontSize = value;
                    NotifyPropertyChanged(name: FontSizeAttributeName);
                }
            }
        }

        public string FontName
        {
            get { return fontName; }
            set
            {
                if (fontName != value)
                {
                    DiagramEntity.NotifyPropertyChanging(FontNameAttributeName);
                    fontName = value;
                    NotifyPropertyChanged(FontNameAttributeName);
                }
            }
        }

        public bool IsBold
        {
            get { return isBold; }
            set
            {
                if (isBold != value)
                {
                    DiagramEntity.NotifyPropertyChanging(IsBoldAttributeName);
                    isBold = value;
                    NotifyPropertyChanged(IsBoldAttributeName);
                }
            }
        }

        public bool IsItalic
        {
            get { return isItalic; }
            set
            {
                if (isItalic != value)
                {
                    DiagramEntity.NotifyPropertyChanging(IsItalicAttributeName);
                    isItalic = value;
                    NotifyPropertyChanged(IsItalicAttributeName);
                }
            }
        }

        public bool IsUnderline
        {
            get { return isUnderline; }
            set
            {
                if (isUnderline != value)
                {
                    DiagramEntity.NotifyPropertyChanging(IsUnderlineAttributeName);
                    isUnderline = value;
                    NotifyPropertyChanged(IsUnderlineAttributeName);
                }
            }
        }

        // Font name list
        public SortedList<string, string> FontNameList { get; set; }

        public TextBoxAttributesViewModel(DiagramTextBoxViewModel parent) : base(parent)
        {
            // Keys and values are both the family's Source, so the list is ordered by that name;
            // SortedList.Add throws ArgumentException if two families report the same Source.
            FontNameList = new SortedList<string, string>();
            foreach (FontFamily item in Fonts.SystemFontFamilies)
            {
                FontNameList.Add(item.Source, item.Source);
            }
            // Defaults go through the setters; IsBold and IsItalic raise no notice since the
            // fields already hold false, and isUnderline keeps its default false.
            TextBrush = Brushes.Black;
            FontSize = 10;
            FontName = "Arial";
            IsBold = false;
            IsItalic = false;
        }

        #region //Serialization
        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute xTextColor = xelement.Attribute(TextColorAttributeName);
            if (xTextColor != null)
            {
                // First, trying to look for the default color
                if (int.TryParse(xTextColor.Value, out int colorIndex))
                {
                    // Same two color forms as the base: an integer is passed to GetBrushByIndex,
                    // and anything else must be a string ColorConverter can read or the call
                    // throws and the remaining text attributes go unread.
                    TextBrush = Helpers.Colors.GetBrushByIndex(colorIndex);
                }
                else
                {
                    // Then trying to convert as an rgb string
                    TextBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(xTextColor.Value));
                }
            }

            XAttribute xFontSize = xelement.Attribute(FontSizeAttributeName);
            if (xFontSize != null)
            {
                // Saved with double.ToString, so a fractional size such as 10.5 is read back with
                // either decimal separator.
                if (double.TryParse(Utils.ReplaceNumberDecimalSeparator(xFontSize.Value, CultureInfo.CurrentCulture), out double parsedFontSize))
                {
                    // An unparsable size keeps the current FontSize, 10 after construction.
                    FontSize = parsedFontSize;
                }
            }

            XAttribute xFontName = xelement.Attribute(FontNameAttributeName);
            if (xFontName != null)
            {
                // The name is taken verbatim, without checking it against FontNameList.
                FontName = xFontName.Value;
            }

            XAttribute xIsBold = xelement.Attribute(IsBoldAttributeName);
            if (xIsBold != null)
            {
                // bool.TryParse accepts True or False in any letter case, matching what
                // bool.ToString writes; other text leaves the flag unchanged.
                if (bool.TryParse(xIsBold.Value, out bool parsedIsBold))
                {
                    IsBold = parsedIsBold;
                }
            }

            XAttribute xIsItalic = xelement.Attribute(IsItalicAttributeName);
            if (xIsItalic != null)
            {
                if (bool.TryParse(xIsItalic.Value, out bool parsedIsItalic))
                {
                    IsItalic = parsedIsItalic;
                }
            }

            XAttribute xIsUnderline = xelement.Attribute(IsUnderlineAttributeName);
            if (xIsUnderline != null)
            {
                if (bool.TryParse(xIsUnderline.Value, out bool parsedIsUnderline))
                {
                    IsUnderline = parsedIsUnderline;
                }
            }

        }

        public override XElement ToXElement(XElement xelement)
        {
            // The base writes the graphical attributes into the same element first, then the text
            // attributes are added.
            xelement = base.ToXElement(xelement);
            xelement.SetAttributeValue(TextColorAttributeName, TextBrush.Color.ToString());
            // FontSize is written in the current culture's format, so under a culture with a comma
            // separator 10.5 is saved as 10,5, which the separator replacement on reading accepts.
            xelement.SetAttributeValue(FontSizeAttributeName, FontSize.ToString());
            // SetAttributeValue removes the attribute when FontName is null, and reading then
            // keeps the current name, Arial after construction.
            xelement.SetAttributeValue(FontNameAttributeName, FontName);
            xelement.SetAttributeValue(IsBoldAttributeName, IsBold.ToString());
            xelement.SetAttributeValue(IsItalicAttributeName, IsItalic.ToString());
            xelement.SetAttributeValue(IsUnderlineAttributeName, IsUnderline.ToString());
            return xelement;
        }
        #endregion    //Serialization
    }
}
