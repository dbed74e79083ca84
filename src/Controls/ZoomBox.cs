using System.Windows.Controls;
using System.Windows.Media;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Zoom slider of the diagram editor, lying over the corner of the sheet's scroll viewer. Its
    /// value is the scale of the sheet's canvas.
    /// </summary>
    public class ZoomBox : Slider
    {
        public DiagramCanvas EditorCanvas { get; set; }
        public ScrollViewer ScrollViewer { get; set; }

        public double Scale
        {
            get { return Value; }
            set { Value = value; }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (EditorCanvas != null)
            {
                EditorCanvas.LayoutTransform = new ScaleTransform(newValue, newValue);
            }
        }
    }
}
