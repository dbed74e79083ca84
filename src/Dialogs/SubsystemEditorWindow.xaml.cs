using System.Windows;


namespace Tumbleweed.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для SubsystemEditorWindow.xaml
    /// </summary>
    public partial class SubsystemEditorWindow : Window
    {
        /// <summary>
        /// Besides loading the XAML, this constructor sets no state and wires no handlers.
        /// </summary>
        public SubsystemEditorWindow()
        {
            InitializeComponent();
        }
    }
}
