/*
 * A ContentControl that adds pen and fill brushes and a drag-thumb style as dependency properties,
 * for its template or style to read. It has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// This is the ContentControl that provides the graphical representation of a functional
    /// element within a DiagramEditorControl.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.ContentControl" />
    internal class FunctionalElementControl : ContentControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so both brushes default to null unless a style, setter or
        /// binding supplies them.
        /// </summary>
        public static readonly DependencyProperty PenBrushProperty = 
            DependencyProperty.Register("PenBrush", typeof(Brush), typeof(FunctionalElementControl));

        public static readonly DependencyProperty FillBrushProperty = 
            DependencyProperty.Register("FillBrush", typeof(Brush), typeof(FunctionalElementControl));

        public static readonly DependencyProperty DragThumbStyleProperty = 
            DependencyProperty.Register("DragThumbStyle", typeof(Style), typeof(FunctionalElementControl));

        /// <summary>
        /// The wrappers read with "as", so a stored value of another type comes back as null
        /// instead of throwing.
        /// </summary>
        public Brush? PenBrush { get => GetValue(PenBrushProperty) as Brush; set => SetValue(PenBrushProperty, value); }
        public Brush? FillBrush { get => GetValue(FillBrushProperty) as Brush; set => SetValue(FillBrushProperty, value); }
        public Style? DragThumbStyle { get => GetValue(DragThumbStyleProperty) as Style; set => SetValue(DragThumbStyleProperty, value); }

        #endregion
    }
}
