namespace Tumbleweed.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    internal class ProbeControl : Control
    {
        /// <summary>
        /// Initializes static members of the <see cref="ProbeControl" /> class.
        /// </summary>
        static ProbeControl()
        {
            // Makes the control take its template from a style keyed by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProbeControl), new FrameworkPropertyMetadata(typeof(ProbeControl)));
        }
    }
}
