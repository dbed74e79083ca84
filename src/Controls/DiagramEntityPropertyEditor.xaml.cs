using System.Windows;
using System.Windows.Controls;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// This is the user control that will allow the user to view/modify a Property.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class DiagramEntityPropertyEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramEntityPropertyEditor"/> class.
        /// </summary>
        public DiagramEntityPropertyEditor()
        {
            InitializeComponent();
            // WPF formats bound values as en-US unless Language is set. The culture is read only
            // once, here, and child elements inherit it.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
        }
    }
}
