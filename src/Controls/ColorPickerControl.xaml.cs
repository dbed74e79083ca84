/*
 * Lets the user choose a SolidColorBrush, published through the SelectedBrush dependency property,
 * in one of three ways: by checking a radio button, by picking from a Windows Forms color dialog,
 * or by resetting to DefaultBrush. Colors picked in the dialog are appended to a static list that
 * every instance shares, so one picker's custom colors are visible to all the others.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// Interaction logic for ColorPickerControl.xaml
    /// </summary>
    public partial class ColorPickerControl : UserControl
    {
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register(nameof(SelectedBrush), typeof(SolidColorBrush), typeof(ColorPickerControl));

        public SolidColorBrush SelectedBrush
        {
            get => (SolidColorBrush) GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        public static readonly DependencyProperty DefaultBrushProperty =
            DependencyProperty.Register(nameof(DefaultBrush), typeof(SolidColorBrush), typeof(ColorPickerControl));

        public SolidColorBrush DefaultBrush
        {
            get => (SolidColorBrush) GetValue(DefaultBrushProperty);
            set => SetValue(DefaultBrushProperty, value);
        }

        /// <summary>
        /// Static, so it is shared across every ColorPickerControl; it starts with seven brushes
        /// and grows as custom colors are picked in OtherColorButton_Click.
        /// </summary>
        public static readonly ObservableCollection<SolidColorBrush> AdditionalColors = new ObservableCollection<SolidColorBrush>()
        { 
            Brushes.Black, 
            Brushes.White,
            Brushes.Blue,
            Brushes.Green,
            Brushes.Yellow,
            Brushes.Cyan,
            Brushes.Pink
        };

        private const int MaxNumberOfAdditionalColors = 9;

        public ColorPickerControl()
        {
            InitializeComponent();
            // Gives Reset a target of black unless a binding or setter replaces DefaultBrush
            // afterwards.
            DefaultBrush = Brushes.Black;
        }

        private void OtherColorButton_Click(object sender, RoutedEventArgs e)
        {
            var colorDialog = new System.Windows.Forms.ColorDialog();
            if(colorDialog.ShowDialog()== System.Windows.Forms.DialogResult.OK)
            {
                var newBrush = new SolidColorBrush();
                // The dialog returns a System.Drawing.Color, so its ARGB components are copied
                // into a WPF Color one by one.
                newBrush.Color = Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                SelectedBrush = newBrush;
                // Starting from seven entries, two picks bring the count to nine; the third pick
                // removes Black at index 0 before adding, so the count stays at nine.
                if(AdditionalColors.Count == MaxNumberOfAdditionalColors)
                    AdditionalColors.RemoveAt(0);
                AdditionalColors.Add(newBrush);
            }
        }

        private void ResetColorButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedBrush = DefaultBrush;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Takes the brush from the radio button that raised the event; a non-solid Background
            // yields null.
            SelectedBrush = (e.OriginalSource as RadioButton).Background as SolidColorBrush;
        }
    }
}
