/*
 * A WPF control that stands for a connection point: its dependency properties hold the
 * orientation, the size and a state label for a template or style to read. A left mouse click asks
 * the diagram that owns the connector's view model to start a new connection from it. Nothing here
 * draws anything; the look comes entirely from the template.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    /// <summary>
    /// This the user control that creates the small line that graphically represents a connection
    /// point. Mouse clicking on one of these will start the process of creating a new connection.
    /// </summary>
    internal class ConnectorControl : Control
    {
        /// <summary>
        /// Each member has an explicit, non-consecutive value, so any code that stores or compares
        /// these numerically depends on exactly these numbers.
        /// </summary>
        public enum OrientationType { East = 3,  South = 6, West = 9, North = 12 }

        #region Dependency Properties

        /// <summary>
        /// No PropertyMetadata is given, so an unset Orientation reads as default(OrientationType),
        /// which is 0 and matches none of the named members.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(OrientationType), typeof(ConnectorControl));

        /// <summary>
        /// Without metadata, Length and Thickness default to 0.0, and there is no change callback,
        /// so setting them only affects whatever binds to them.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof(double), typeof(ConnectorControl));

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness", typeof(double), typeof(ConnectorControl));

        public static readonly DependencyProperty StateLineHeightProperty =
            DependencyProperty.Register("StateLineHeight", typeof(double), typeof(ConnectorControl));

        public static readonly DependencyProperty StateWidthProperty =
            DependencyProperty.Register("StateWidth", typeof(double), typeof(ConnectorControl));

        /// <summary>
        /// Both state brushes default to null when unset, so a template must tolerate a missing
        /// brush.
        /// </summary>
        public static readonly DependencyProperty StateBackgroundProperty =
            DependencyProperty.Register("StateBackground", typeof(Brush), typeof(ConnectorControl));

        public static readonly DependencyProperty StateForegroundProperty =
            DependencyProperty.Register("StateForeground", typeof(Brush), typeof(ConnectorControl));

        /// <summary>
        /// The default is Visibility.Visible, the enum's zero value, so the state element shows
        /// unless this is set otherwise.
        /// </summary>
        public static readonly DependencyProperty StateVisibilityProperty =
            DependencyProperty.Register("StateVisibility", typeof(Visibility), typeof(ConnectorControl));

        public static readonly DependencyProperty StateTextProperty =
            DependencyProperty.Register("StateText", typeof(string), typeof(ConnectorControl));

        /// <summary>
        /// WPF bindings and XAML set dependency properties directly and bypass these wrappers, so
        /// any logic added to a getter or setter would not always run.
        /// </summary>
        public OrientationType Orientation { get => (OrientationType)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Length { get => (double)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
        public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }

        /// <summary>
        /// Height of the connector's "state" line.
        /// </summary>
        public double StateLineHeight { get => (double)GetValue(StateLineHeightProperty); set => SetValue(StateLineHeightProperty, value); }
        public double StateWidth { get => (double)GetValue(StateWidthProperty); set => SetValue(StateWidthProperty, value); }
        public Brush StateBackground { get => (Brush)GetValue(StateBackgroundProperty); set => SetValue(StateBackgroundProperty, value); }
        public Brush StateForeground { get => (Brush)GetValue(StateForegroundProperty); set => SetValue(StateForegroundProperty, value); }
        public Visibility StateVisibility { get => (Visibility)GetValue(StateVisibilityProperty); set => SetValue(StateVisibilityProperty, value); }
        public string StateText { get => (string)GetValue(StateTextProperty); set => SetValue(StateTextProperty, value); }
        #endregion

        /// <summary>
        /// The base handler runs first, and e.Handled is left unchanged, so the event keeps routing
        /// to parent elements after the connection starts.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Any other DataContext, including null, makes the click do nothing beyond the base
            // handling.
            ConnectorViewModel? cm = this.DataContext as ConnectorViewModel;
            if( cm != null)
            {
                // This assumes the view model's ParentElement and that element's Diagram are both
                // set.
                cm.ParentElement.Diagram.StartNewConnection(cm);
            }
        }

    }
}
