/*
 * Shows the about window, which does nothing beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace Tumbleweed.Dialogs
{
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
