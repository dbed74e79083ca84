/*
 * Holds two XAML value converters, each exposed as a singleton Instance created in its static
 * constructor. One shows integer milliseconds as seconds text and parses that text back. The other
 * turns a resource name into a DrawingImage, copying the named DrawingGroup and filling any
 * unfilled geometry with a theme brush.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Tumbleweed.Converters
{
    [ValueConversion(typeof(int), typeof(string))]
    internal class MsToSecondsConverter : IValueConverter
    {
        static MsToSecondsConverter()
        {
            MsToSecondsConverter.Instance = new MsToSecondsConverter();
        }

        public const double MsPerSecond = 1000;
        public static MsToSecondsConverter Instance { get; private set; }
        /// <summary>
        /// Negative values are clamped to 0 before dividing; for example, 1500 becomes "1.500" with
        /// three decimals in the given culture's number format.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (((int)value < 0 ? 0 : ((int)value))/MsPerSecond).ToString("F3", culture.NumberFormat);
        /// <summary>
        /// Passes the text through FloatingPointNumberStringConverter first, then parses it with
        /// the culture, scales it by 1000 and rounds it; a parsed 2.5 gives 2500, and a negative
        /// result is clamped to 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => 
            ((int)Math.Round(Double.Parse((string)FloatingPointNumberStringConverter.Instance.Convert(value,null,null,culture), culture.NumberFormat) * MsPerSecond)) is int convertedValue ? (convertedValue < 0 ? 0 : convertedValue) : 0;
    }

    /// <summary>
    /// For our purposes, the resources used a primarily images and drawings.
    /// This converter allows them to be referenced in XAML by string names.
    /// For example &lt;Image Source="{Binding Converter={DrawingResourceName}}"/&gt;
    /// </summary>
    [ValueConversion(typeof(String), typeof(System.Windows.Media.ImageSource))]
    internal class DrawingResourceNameConverter : IValueConverter
    {
        static DrawingResourceNameConverter()
        {
            DrawingResourceNameConverter.Instance = new DrawingResourceNameConverter();
        }

        public static DrawingResourceNameConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value's string form is used as the resource key, and the resource found
            // must be a DrawingGroup for the cast to succeed.
            DrawingGroup resource = (DrawingGroup)Application.Current.FindResource(value.ToString());

            // Only "Highlighted" selects the highlighted brush; "Normal", null and any other
            // parameter fall back to the normal brush.
            String brushRequested = (String)parameter=="Normal" ? "TumbleweedNormalFunctionalElementBackgroundBrush" : 
                                    (String)parameter=="Highlighted" ? "TumbleweedHighlightedFunctionalElementBackgroundBrush" :
                                    "TumbleweedNormalFunctionalElementBackgroundBrush";

            return new DrawingImage(ApplyPenAndBrushToDrawingGroup(resource,(System.Windows.Media.Brush)Application.Current.FindResource(brushRequested)));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => 
            throw new NotSupportedException();

        /// <summary>
        /// Builds a new group instead of changing the resource, so the shared DrawingGroup is left
        /// as it was. Nested groups are copied recursively and GeometryDrawings are rebuilt with
        /// their own pen, while children of any other drawing type are left out of the result.
        /// </summary>
        private DrawingGroup ApplyPenAndBrushToDrawingGroup(DrawingGroup drawingGroup, Brush brush)
        {
            DrawingGroup modifiedDrawingGroup = new DrawingGroup();
            foreach (var drawing in drawingGroup.Children)
            {
                if (drawing is DrawingGroup subDrawingGroup)
                {
                    modifiedDrawingGroup.Children.Add(ApplyPenAndBrushToDrawingGroup(subDrawingGroup, brush));
                }
                else if (drawing is GeometryDrawing geomDrawing)
                {
                    // A GeometryDrawing that already has a fill keeps it; only unfilled ones take
                    // the theme brush.
                    var brushForDrawing = geomDrawing.Brush == null ? brush : geomDrawing.Brush;
                    modifiedDrawingGroup.Children.Add(new GeometryDrawing(brushForDrawing, geomDrawing.Pen, geomDrawing.Geometry));
                }
            }
            return modifiedDrawingGroup;
        }
    }
}
