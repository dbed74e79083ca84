/*
 * Lays out a TabControl's TabPanel inside a TabControl template, letting the panel keep its full
 * desired size and sliding it by an offset inside the smaller area it is given. MeasureOverride
 * records the panel's unconstrained size, clips the returned size to the constraint and flags
 * overflow through IsViewBox. ArrangeOverride places the panel at privateOffsetTabPanelArrange and
 * remembers the visible size. Selection events, loading and TabStripPlacement changes call
 * ScrollToSelectedTabItemExecute, which picks an offset bringing the selected tab and half its
 * neighbours into view. Those scrolls and the scroll commands change the offset through
 * OffsetAnimation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace Tumbleweed.Controls
{
    // https://stackoverflow.com/questions/360733/wpf-datatemplate-focus-and-templatebinding
    // https://stackoverflow.com/questions/13701423/tabpanel-as-child-resource-compatible-with-custom-templates
    // https://stackoverflow.com/questions/4090473/why-ismousedirectlyover-in-listviewitem-is-always-false

    [ContentProperty("TabPanel")]
    internal class TabsMonoLinePlacement : FrameworkElement, IAddChild
    // https://referencesource.microsoft.com/#System.Xaml/System/Xaml/Schema/XamlTypeInvoker.cs,345
    {
        #region TabPanel

        /// <summary>
        /// The panel is the content property target, so a TabPanel written as XAML content lands
        /// here, and any change remeasures.
        /// </summary>
        public static readonly DependencyProperty TabPanelProperty = DependencyProperty.Register("TabPanel", typeof(TabPanel), typeof(TabsMonoLinePlacement),
            new FrameworkPropertyMetadata(null)
            {
                AffectsMeasure = true,
                PropertyChangedCallback = new PropertyChangedCallback(OnTabPanelChanged)
            });

        private TabPanel privateTabPanel;

        [DefaultValue(null)]
        public TabPanel TabPanel
        {
            get { return (TabPanel)GetValue(TabPanelProperty); }
            set { SetValue(TabPanelProperty, value); }
        }

        private static void OnTabPanelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)d;
            // Keeps privateTabPanel in step with the property and takes the old panel out of both
            // the visual and logical trees before adding the new one, so the element never reports
            // two children. Remeasuring follows because the panel's size drives both measure and
            // arrange.
            if (placement.privateTabPanel != null)
            {
                placement.RemoveVisualChild(placement.privateTabPanel);
                placement.RemoveLogicalChild(placement.privateTabPanel);
            }
            placement.privateTabPanel = (TabPanel)e.NewValue;
            if (placement.privateTabPanel != null)
            {
                placement.AddLogicalChild(placement.privateTabPanel);
                placement.AddVisualChild(placement.privateTabPanel);
            }
            placement.InvalidateMeasure();
        }

        #endregion

        #region LogicalChildren/ VisualChildren and Private Fields

        /// <summary>
        /// Yields zero or one logical child, matching privateTabPanel.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (privateTabPanel == null)
                    return Array.Empty<TabPanel>().GetEnumerator();
                return new TabPanel[] { privateTabPanel }.GetEnumerator();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return privateTabPanel == null ? 0 : 1; }
        }

        /// <summary>
        /// Only index 0 is valid, and only while a panel is set; VisualChildrenCount reports 0 or 1
        /// in step with this.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Может быть только один дочерний элемент типа TabPanel.");
            }
            if (privateTabPanel == null)
            {
                throw new ArgumentOutOfRangeException("index", index, "Дочерний элемент типа TabPanel не задан.");
            }
            return privateTabPanel;
        }

        #endregion

        #region IAddChild

        /// <summary>
        /// Accepts a single TabPanel through the XAML content path. A second panel, or a value of
        /// any other type including null, throws ArgumentException, so once a panel is set it
        /// cannot be replaced this way.
        /// </summary>
        void IAddChild.AddChild(object value)
        {
            if (value is TabPanel tabPanel)
            {
                if (privateTabPanel != null)
                {
                    throw new ArgumentException("Только если TabPanel пустое.", nameof(value));
                }
                TabPanel = tabPanel;
            }
            else
            {
                throw new ArgumentException("Аргумент типа " + (value?.GetType().FullName ?? "null") + ". Только для TabPanel.", nameof(value));
            }
        }

        public void AddText(string text)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IsViewBox and IsViewBoxPropertyKey

        /// <summary>
        /// Read-only flag that is true when the panel's desired size exceeds the constraint in
        /// width or height, so only part of the strip is visible; only MeasureOverride sets it.
        /// </summary>
        public static readonly DependencyPropertyKey IsViewBoxPropertyKey = DependencyProperty.RegisterReadOnly("IsViewBox", typeof(bool), typeof(TabsMonoLinePlacement),
            new FrameworkPropertyMetadata(false) { PropertyChangedCallback = new PropertyChangedCallback(OnIsViewBoxChanged) });

        public static readonly DependencyProperty IsViewBoxProperty = IsViewBoxPropertyKey.DependencyProperty;

        public bool IsViewBox
        {
            get { return (bool)GetValue(IsViewBoxProperty); }
            private set { SetValue(IsViewBoxPropertyKey, value); }
        }

        /// <summary>
        /// Copy of IsViewBox kept by the change callback, so MeasureOverride can compare against it
        /// without reading the dependency property.
        /// </summary>
        private bool privateIsViewBox;

        private static void OnIsViewBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabsMonoLinePlacement)d).privateIsViewBox = (bool)e.NewValue;
        }

        #endregion

        /// <summary>
        /// Detaches from the current TabControl by removing the TabStripPlacement listener and this
        /// Unloaded handler, then forgets the control. MeasureOverride also calls it before hooking
        /// a different TabControl, so at most one subscription is live.
        /// </summary>
        private void OnTabStripPlacementUnloaded(object sender, RoutedEventArgs e)
        {
            if (privateParentTabControl != null)
            {
                TabStripPlacementPropertyDescriptor.RemoveValueChanged(privateParentTabControl, OnTabStripPlacementChanged);
                privateParentTabControl.Unloaded -= OnTabStripPlacementUnloaded;
                privateParentTabControl = null;
            }
        }

        private async void OnTabStripPlacementChanged(object sender, EventArgs e)
        {
            // A placement change can turn the strip between horizontal and vertical, so the stored
            // measured size and offset are reset to zero before remeasuring. The scroll is queued
            // at Background priority so it runs after layout has produced the new sizes.
            privateTabPanelMeasureSize = new Size();
            privateOffsetTabPanelArrange = new Point(0, 0);
            InvalidateMeasure();
            await Dispatcher.BeginInvoke(() =>
                ScrollToSelectedTabItemExecute(this), DispatcherPriority.Background);
        }

        /// <summary>
        /// Descriptor through which value-changed listeners are added to and removed from the
        /// parent TabControl's TabStripPlacement.
        /// </summary>
        private readonly DependencyPropertyDescriptor TabStripPlacementPropertyDescriptor =
            DependencyPropertyDescriptor.FromProperty(TabControl.TabStripPlacementProperty, typeof(TabControl));

        public TabsMonoLinePlacement()
        {
            Loaded += OnPlacementLoaded;
        }

        /// <summary>
        /// Measure constraint that lets the panel report its full size as one line of tabs.
        /// </summary>
        protected static readonly Size infinity = new Size(double.PositiveInfinity, double.PositiveInfinity);

        private TabControl privateParentTabControl;

        private static readonly RoutedEventHandler OnPlacementLoaded = (sender, e) =>
        {
            var placement = (TabsMonoLinePlacement)sender;
            // On load, takes the container of the parent's selected item as selectedTabItem and
            // scrolls to it. With no known parent or no selection (SelectedIndex -1), the field is
            // cleared instead.
            if (placement.privateParentTabControl == null || placement.privateParentTabControl.SelectedIndex < 0)
            {
                placement.selectedTabItem = null;
                return;
            }
            placement.selectedTabItem =
                (TabItem)placement.privateParentTabControl.ItemContainerGenerator.ContainerFromIndex(placement.privateParentTabControl.SelectedIndex);
            ScrollToSelectedTabItemExecute(placement);
        };

        /// <summary>
        /// Builds a span from p1 to p2, which is the selected tab's rectangle in panel coordinates
        /// widened by half of each neighbouring tab, then animates the offset so the span is
        /// visible. In panel coordinates the visible window runs from -offset to arrangeSize -
        /// offset.
        /// </summary>
        private static void ScrollToSelectedTabItemExecute(TabsMonoLinePlacement placement)
        {
            if (placement.privateParentTabControl == null || placement.privateTabPanel == null || placement.selectedTabItem == null)
            {
                // Nothing to scroll to yet: no tab selected or its container not generated.
                return;
            }

            // pStart is the tab's top-left corner relative to the TabPanel, so it does not depend
            // on the current offset.
            var transform = placement.selectedTabItem.TransformToAncestor(placement.privateTabPanel);
            var pStart = transform.Transform(new Point(0, 0));
            var p1 = pStart;
            var p2 = new Point(pStart.X + placement.selectedTabItem.ActualWidth, pStart.Y + placement.selectedTabItem.ActualHeight);

            // Finds the selected tab's slot to widen the span by half of each neighbour. The
            // widening is clamped to 0 and to the panel's measured size, so the span never reaches
            // past the panel's edges.
            for (int i = 0; i < placement.privateTabPanel.Children.Count; i++)
            {
                if (placement.privateTabPanel.Children[i] == placement.selectedTabItem)
                {
                    // Before.
                    if (i > 0)
                    {
                        var other = (TabItem)placement.privateTabPanel.Children[i - 1];
                        p1.X -= 0.5 * other.ActualWidth;
                        if (p1.X < 0)
                        {
                            p1.X = 0;
                        }
                        p1.Y -= 0.5 * other.ActualHeight;
                        if (p1.Y < 0)
                        {
                            p1.Y = 0;
                        }
                    }
                    // After.
                    if (i < placement.privateTabPanel.Children.Count - 1)
                    {
                        var other = (TabItem)placement.privateTabPanel.Children[i + 1];
                        p2.X += 0.5 * other.ActualWidth;
                        if (p2.X > placement.privateTabPanelMeasureSize.Width)
                        {
                            p2.X = placement.privateTabPanelMeasureSize.Width;
                        }
                        p2.Y += 0.5 * other.ActualHeight;
                        if (p2.Y > placement.privateTabPanelMeasureSize.Height)
                        {
                            p2.Y = placement.privateTabPanelMeasureSize.Height;
                        }
                    }

                    break;
                }
            }

            // Only one direction applies. If the span starts before the window, its start is
            // aligned to the window's start; otherwise, if it ends past the window, its end is
            // aligned to the window's end.
            bool changed = false;
            Point nextOffset = new();

            if (p1.X < -placement.privateOffsetTabPanelArrange.X || p1.Y < -placement.privateOffsetTabPanelArrange.Y)
            {
                // Необходимо сдвиг вправо и/или вниз.
                // Например:
                // Предыдущий privateTabPanelArrangeSize     1000, privateOffsetTabPanelArrange = Point(0, -500)
                // Новый privateTabPanelArrangeSize           900
                // nextOffset.Y = -(-500) = 500 => сверху пустое пространство.

                nextOffset.X = -p1.X;
                nextOffset.Y = -p1.Y;
                // Clamp so the panel's far edge never comes inside the window, which would leave
                // empty space after the last tab.
                if (nextOffset.X + placement.privateTabPanelMeasureSize.Width < placement.privateTabPanelArrangeSize.Width)
                {
                    nextOffset.X = placement.privateTabPanelArrangeSize.Width - placement.privateTabPanelMeasureSize.Width;
                }
                if (nextOffset.Y + placement.privateTabPanelMeasureSize.Height < placement.privateTabPanelArrangeSize.Height)
                {
                    nextOffset.Y = placement.privateTabPanelArrangeSize.Height - placement.privateTabPanelMeasureSize.Height;
                }

                changed = true;
            }
            else if (p2.X > placement.privateTabPanelArrangeSize.Width - placement.privateOffsetTabPanelArrange.X ||
                p2.Y > placement.privateTabPanelArrangeSize.Height - placement.privateOffsetTabPanelArrange.Y)
            {
                // Необходимо сдвиг влево и/или вверх.
                // Например:
                // Предыдущий privateTabPanelArrangeSize     1000, privateOffsetTabPanelArrange = Point(0, +500)
                // Новый privateTabPanelArrangeSize           900
                // nextOffset.X = 900 - 0 = 900 => Слева пустое пространство.

                nextOffset.X = placement.privateTabPanelArrangeSize.Width - p2.X;
                // Example: window width 400, panel width 1000, offset 0, and the selected tab at
                // 600..700 with a 100-wide next tab. That gives p2.X = 750 and nextOffset.X = 400
                // - 750 = -350; since -350 + 1000 = 650 is not below 400, no clamp applies and the
                // panel slides 350 left.
                nextOffset.Y = placement.privateTabPanelArrangeSize.Height - p2.Y;
                if (nextOffset.X + placement.privateTabPanelMeasureSize.Width < placement.privateTabPanelArrangeSize.Width)
                {
                    nextOffset.X = placement.privateTabPanelArrangeSize.Width - placement.privateTabPanelMeasureSize.Width;
                }
                if (nextOffset.Y + placement.privateTabPanelMeasureSize.Height < placement.privateTabPanelArrangeSize.Height)
                {
                    nextOffset.Y = placement.privateTabPanelArrangeSize.Height - placement.privateTabPanelMeasureSize.Height;
                }

                changed = true;
            }

            if (changed)
            {
                // The move takes 500 ms; no animation starts when the span is already fully
                // visible.
                OffsetAnimation(placement, nextOffset, 500);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Requires a TabControl as TemplatedParent and throws otherwise. The first measure
            // under a new parent subscribes to its TabStripPlacement changes and its Unloaded
            // event.
            if (TemplatedParent is TabControl tabControl)
            {
                if (privateParentTabControl != tabControl)
                {
                    OnTabStripPlacementUnloaded(this, new RoutedEventArgs());

                    privateParentTabControl = tabControl;
                    TabStripPlacementPropertyDescriptor.AddValueChanged(tabControl, OnTabStripPlacementChanged);
                    tabControl.Unloaded += OnTabStripPlacementUnloaded;
                }
            }
            else
            {
                throw new NotImplementedException("Реализован только для использования внутри шаблона TabControl.");
            }

            // Without a panel, the stored size is zeroed and the element desires zero size.
            if (privateTabPanel == null)
            {
                return privateTabPanelMeasureSize = new();
            }

            // Measuring without limits makes DesiredSize the full line of tabs, and the size
            // returned below is that clipped to the constraint on each axis.
            privateTabPanel.Measure(infinity);
            privateTabPanelMeasureSize = privateTabPanel.DesiredSize;

            Size size = privateTabPanelMeasureSize;
            bool isVB = false;
            if (size.Width > constraint.Width)
            {
                size.Width = constraint.Width;
                isVB = true;
            }
            if (size.Height > constraint.Height)
            {
                size.Height = constraint.Height;
                isVB = true;
            }

            if (privateIsViewBox != isVB)
            {
                // The flag changes through the dispatcher at Render priority rather than inside
                // this measure pass.
                Dispatcher.BeginInvoke(() => IsViewBox = isVB, DispatcherPriority.Render, null);
            }

            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // arrangeSize is the visible window used by scrolling and the commands. The panel is
            // arranged at the current offset with its full measured size, so parts of it may lie
            // outside this element.
            privateTabPanelArrangeSize = arrangeSize;

            if (TemplatedParent is TabControl)
            {
                privateTabPanel?.Arrange(new Rect(privateOffsetTabPanelArrange, privateTabPanelMeasureSize));
            }
            else
            {
                throw new NotImplementedException("Реализован только для использования внутри шаблона TabControl.");
            }

            return arrangeSize;
        }

        /// <summary>
        /// Moves privateOffsetTabPanelArrange linearly from its current value to the target over
        /// the given milliseconds, remeasuring about every 5 ms on the dispatcher. For example,
        /// going from (0, 0) to (-300, 0) in 500 ms gives (-150, 0) at 250 ms. Commands re-query
        /// CanExecute at the end because their results depend on the offset.
        /// </summary>
        private static void OffsetAnimation(TabsMonoLinePlacement placement, Point to, int duration)
        {
            Point beg = placement.privateOffsetTabPanelArrange;
            Vector vector = to - beg;
            Stopwatch sw = Stopwatch.StartNew();
            _ = placement.Dispatcher.BeginInvoke(Action);
            async void Action()
            {
                long ms;
                while ((ms = sw.ElapsedMilliseconds) < duration)
                {
                    placement.privateOffsetTabPanelArrange = beg + vector * ms / duration;
                    placement.InvalidateMeasure();
                    await Task.Delay(5);
                }
                sw.Stop();
                placement.privateOffsetTabPanelArrange = to; // Последний шаг - гарантированное попадение в заданную точку.
                placement.InvalidateMeasure();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        // Мгновенный стиль перелистывания вкладок во время перетаскивания курсором карточки.
        private readonly static RoutedEventHandler OnUnselectedTabItem = (sender, e) =>
        {
            // Acts only for tabs whose visual parent is the TabPanel hosted by this element, found
            // by walking up from the event's original source.
            if (e.OriginalSource is TabItem tabItem &&
                VisualTreeHelper.GetParent(tabItem) is TabPanel tabPanel &&
                tabPanel.Parent is TabsMonoLinePlacement placement)
            {
                if (placement.TemplatedParent is TabControl)
                {
                    if (tabItem == placement.selectedTabItem) // Т.е. выбранный "тянут" курсором мыши.
                    {
                        // Используется для отмены вычисления смещений для перехода к выбранному.
                        placement.selectedTabItem = null;
                    }
                }
                else
                {
                    throw new NotImplementedException("Реализован только для использования внутри шаблона TabControl.");
                }
            }
        };

        /// <summary>
        /// The tab that scrolling brings into view; null means there is nothing to scroll to, and
        /// it disables ScrollToSelectedTab.
        /// </summary>
        private System.Windows.Controls.TabItem selectedTabItem;

        private static readonly RoutedEventHandler OnSelectedTabItem = (sender, e) =>
        {
            // Class handler for Selected raised by a tab: it records the tab, adopts the templated
            // TabControl as parent and scrolls to the tab at once.
            if (e.OriginalSource is System.Windows.Controls.TabItem tabItem &&
                VisualTreeHelper.GetParent(tabItem) is TabPanel tabPanel &&
                tabPanel.Parent is TabsMonoLinePlacement placement)
            {
                if (placement.TemplatedParent is TabControl tabControl)
                {
                    placement.selectedTabItem = tabItem;
                    if (placement.privateParentTabControl != tabControl)
                    {
                        placement.privateParentTabControl = tabControl;
                    }

                    // После того как перелогинился в имя уже заведенного документа, чтобы показать правильный стиль его вкладки.
                    // Или может быть смена вкладки ручками пользователя.
                    ScrollToSelectedTabItemExecute(placement);
                }
                else
                {
                    throw new NotImplementedException("Реализован только для использования внутри шаблона TabControl.");
                }
            }
        };

        private readonly static RoutedEventHandler OnInvalidateMeasure = (sender, e) =>
        {
            if (e.OriginalSource is TabItem tabItem &&
                VisualTreeHelper.GetParent(tabItem) is TabPanel tabPanel &&
                tabPanel.Parent is TabsMonoLinePlacement placement)
            {
                placement.InvalidateMeasure();
            }
        };

        static TabsMonoLinePlacement()
        {
            #region ClipToBounds

            // ClipToBounds is coerced to false whatever value is set, so this element never clips
            // the panel it shifts.
            UIElement.ClipToBoundsProperty.AddOwner(typeof(TabsMonoLinePlacement), new UIPropertyMetadata() 
            {
                DefaultValue = false,
                CoerceValueCallback = new(
                    delegate (DependencyObject d, object baseValue)
                    {
                        return false;
                    })
            });

            #endregion

            // These class handlers receive Selected and Unselected from any TabItem below each
            // instance, which is how selection changes reach the static handlers.
            EventManager.RegisterClassHandler(typeof(TabsMonoLinePlacement),
                Selector.SelectedEvent, OnSelectedTabItem);

            EventManager.RegisterClassHandler(typeof(TabsMonoLinePlacement),
                Selector.UnselectedEvent, OnUnselectedTabItem);
        }

        /// <summary>
        /// privateTabPanelMeasureSize is the panel's full size, privateTabPanelArrangeSize the
        /// visible window and privateOffsetTabPanelArrange the panel's top-left within it. The end
        /// position is arrangeSize - measureSize, which ScrollToEnd targets.
        /// </summary>
        private Size privateTabPanelMeasureSize;
        private Point privateOffsetTabPanelArrange;
        private Size privateTabPanelArrangeSize;

        #region ScrollToHome

        // https://referencesource.microsoft.com/#PresentationCore/Core/CSharp/System/Windows/Input/ApplicationCommands.cs

        private static RoutedUICommand _scrollToHome = null;

        public static RoutedUICommand ScrollToHome
        {
            get
            {
                // Created on first read, and that first read also registers the class command
                // binding; until then no binding exists. The other commands below follow the same
                // pattern.
                if (_scrollToHome == null)
                {
                    _scrollToHome = new RoutedUICommand("В начало", "ScrollToHome", typeof(TabsMonoLinePlacement));

                    CommandManager.RegisterClassCommandBinding(typeof(TabsMonoLinePlacement),
                        new CommandBinding(_scrollToHome,
                        OnScrollToHomeExecute, OnScrollToHomeCanExecute));
                }
                return _scrollToHome;
            }
        }

        /// <summary>
        /// Animates back to offset (0, 0), where the panel's start lines up with the window's
        /// start.
        /// </summary>
        private static void OnScrollToHomeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            if (placement.privateTabPanel == null)
                return;

            OffsetAnimation(placement, new(), 500);
        }

        /// <summary>
        /// Enabled while a panel exists and the offset is not at the origin; ScrollToLeftUp shares
        /// this test.
        /// </summary>
        private static void OnScrollToHomeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            e.CanExecute = placement.privateTabPanel != null &&
                !(placement.privateOffsetTabPanelArrange.X == 0 && placement.privateOffsetTabPanelArrange.Y == 0);
        }

        #endregion

        #region ScrollToEnd

        private static RoutedUICommand _scrollToEnd = null;

        public static RoutedUICommand ScrollToEnd
        {
            get
            {
                if (_scrollToEnd == null)
                {
                    _scrollToEnd = new RoutedUICommand("В конец", "ScrollToEnd", typeof(TabsMonoLinePlacement));

                    CommandManager.RegisterClassCommandBinding(typeof(TabsMonoLinePlacement),
                        new CommandBinding(_scrollToEnd,
                        OnScrollToEndExecute, OnScrollToEndCanExecute));
                }
                return _scrollToEnd;
            }
        }

        private static void OnScrollToEndExecute(object sender, ExecutedRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            if (placement.privateTabPanel == null)
                return;

            // The end offset puts the panel's far edge at the window's far edge: a window of 400
            // and a panel of 1000 give -600.
            Point end = new(placement.privateTabPanelArrangeSize.Width - placement.privateTabPanelMeasureSize.Width,
                placement.privateTabPanelArrangeSize.Height - placement.privateTabPanelMeasureSize.Height);
            OffsetAnimation(placement, end, 500);
        }

        /// <summary>
        /// Enabled while the offset is still greater than the end offset on either axis;
        /// ScrollToRightDown shares this test.
        /// </summary>
        private static void OnScrollToEndCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            e.CanExecute = placement.privateTabPanel != null &&
                (placement.privateOffsetTabPanelArrange.X > placement.privateTabPanelArrangeSize.Width - placement.privateTabPanelMeasureSize.Width||
                placement.privateOffsetTabPanelArrange.Y > placement.privateTabPanelArrangeSize.Height - placement.privateTabPanelMeasureSize.Height);
        }

        #endregion

        #region ScrollToLeftUp

        private static RoutedUICommand _scrollToLeftUp = null;

        public static RoutedUICommand ScrollToLeftUp
        {
            get
            {
                if (_scrollToLeftUp == null)
                {
                    _scrollToLeftUp = new RoutedUICommand("К началу", "ScrollToLeftUp", typeof(TabsMonoLinePlacement));

                    CommandManager.RegisterClassCommandBinding(typeof(TabsMonoLinePlacement),
                        new CommandBinding(_scrollToLeftUp,
                        OnScrollToLeftUpExecute, OnScrollToHomeCanExecute));
                }
                return _scrollToLeftUp;
            }
        }

        private static void OnScrollToLeftUpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            if (placement.privateTabPanel == null)
                return;
            
            // Moves back by half the visible window, stopping at 0. With a window of 400, an
            // offset of -700 becomes -500, and an offset of -100 becomes 0 rather than 100.
            Point offset = new(placement.privateOffsetTabPanelArrange.X + 0.5 * placement.privateTabPanelArrangeSize.Width,
                placement.privateOffsetTabPanelArrange.Y + 0.5 * placement.privateTabPanelArrangeSize.Height);
            if (offset.X > 0)
            {
                offset.X = 0;
            }
            if (offset.Y > 0)
            {
                offset.Y = 0;
            }

            OffsetAnimation(placement, offset, 500);
        }

        #endregion

        #region ScrollToRightDown

        private static RoutedUICommand _scrollToRightDown = null;

        public static RoutedUICommand ScrollToRightDown
        {
            get
            {
                if (_scrollToRightDown == null)
                {
                    _scrollToRightDown = new RoutedUICommand("К концу", "ScrollToRightDown", typeof(TabsMonoLinePlacement));

                    CommandManager.RegisterClassCommandBinding(typeof(TabsMonoLinePlacement),
                        new CommandBinding(_scrollToRightDown,
                        OnScrollToRightDownExecute, OnScrollToEndCanExecute));
                }
                return _scrollToRightDown;
            }
        }

        private static void OnScrollToRightDownExecute(object sender, ExecutedRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            if (placement.privateTabPanel == null)
                return;

            var offset = placement.privateOffsetTabPanelArrange;
            var arrangeSize = placement.privateTabPanelArrangeSize;
            var measureSize = placement.privateTabPanelMeasureSize;

            // Moves forward by half the window, stopping at the end offset. With a window of 400
            // and a panel of 1000, an offset of -500 gives -700, which is clamped to -600.
            Point next = new(offset.X - 0.5 * arrangeSize.Width, offset.Y - 0.5 * arrangeSize.Height);
            if (next.X < arrangeSize.Width - measureSize.Width)
            {
                next.X = arrangeSize.Width - measureSize.Width;
            }
            if (next.Y < arrangeSize.Height - measureSize.Height)
            {
                next.Y = arrangeSize.Height - measureSize.Height;
            }

            OffsetAnimation(placement, next, 500);
        }

        #endregion

        #region ScrollToSelectedTab

        private static RoutedUICommand _scrollToSelectedTab = null;

        public static RoutedUICommand ScrollToSelectedTab
        {
            get
            {
                if (_scrollToSelectedTab == null)
                {
                    _scrollToSelectedTab = new RoutedUICommand("К выбранному", "ScrollToSelectedTab", typeof(TabsMonoLinePlacement));

                    CommandManager.RegisterClassCommandBinding(typeof(TabsMonoLinePlacement),
                        new CommandBinding(_scrollToSelectedTab,
                        OnScrollToSelectedTabExecute, OnScrollToSelectedTabCanExecute));
                }
                return _scrollToSelectedTab;
            }
        }

        private static void OnScrollToSelectedTabExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs the same scroll as a selection change, using the stored selectedTabItem.
            ScrollToSelectedTabItemExecute((TabsMonoLinePlacement)sender);
        }

        private static void OnScrollToSelectedTabCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TabsMonoLinePlacement placement = (TabsMonoLinePlacement)sender;
            e.CanExecute = placement.selectedTabItem != null;
        }

        #endregion
    }
}
