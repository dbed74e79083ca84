using System.Windows;
using System.Windows.Input;
using Tumbleweed.Controls;
using Tumbleweed.ViewModels;

namespace Tumbleweed
{
    /// <summary>
    /// Позволяет выделять графические объекты отдельно от остальных. <para/>
    /// Кликнуть по объекту с нажатой Ctrl -> переключить выделение объекта <para/>
    /// Кликнуть по объекту без Ctrl, если его нет в selection -> полностью очистить selection и добавить объект <para/>
    /// Кликнуть по объекту без Ctrl, если его есть в selection -> ничего не делать (не сбрасывать)
    /// </summary>
    internal static class SelectionProps
    {
        public static readonly DependencyProperty EnabledForSelectionProperty =
            DependencyProperty.RegisterAttached("EnabledForSelection", typeof(bool), typeof(SelectionProps),
                new FrameworkPropertyMetadata(false, OnEnabledForSelectionChanged));

        public static bool GetEnabledForSelection(DependencyObject d) => (bool)d.GetValue(EnabledForSelectionProperty);
        public static void SetEnabledForSelection(DependencyObject d, bool value) => d.SetValue(EnabledForSelectionProperty, value);

        public static Point MousePointer { get; private set; }

        /// <summary>
        /// The change callback fires only when the value actually changes, so the handler is never
        /// attached twice. d must be a FrameworkElement, or the cast throws.
        /// </summary>
        private static void OnEnabledForSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)d;

            if ((bool)e.NewValue)
                fe.PreviewMouseDown += Fe_PreviewMouseDown;
            else
                fe.PreviewMouseDown -= Fe_PreviewMouseDown;
        }

        private static void Fe_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is DiagramItemViewModelBase item)
            {
                // Ctrl toggles only this item. A plain click on an already selected item leaves
                // the whole selection as it is.
                if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                    item.IsSelected = !item.IsSelected;
                else if (!item.IsSelected)
                {
                    // Selected flags are cleared before the diagram's list is cleared.
                    foreach (DiagramItemViewModelBase i in item.Diagram.SelectedItems)
                        i.IsSelected = false;

                    item.Diagram.ClearSelectionCommand.Execute(null);
                    item.IsSelected = true;
                }

                // Selection is applied for every button and click count, including the second
                // click of a double click.
                if (e.ClickCount == 1)
                {        
                    // A single right click opens the subsystem editor instead of the docked
                    // attribute editor.
                    if (e.RightButton == MouseButtonState.Pressed)
                    {
                        DiagramViewModel.ShowSubsystemEditor.Execute(item, null);
                        return;
                    }

                    ProjectEditorPage.UpdateItemAttributeEditor.Execute(item, null);
                }
                else
                {
                    // The position is stored before the floating editor opens, and it is relative
                    // to the main window.
                    MousePointer = e.GetPosition(Application.Current.MainWindow);
                    DiagramViewModel.ShowFloatingItemAttributeEditor.Execute(item, null);
                }
            }
        }
    }
}
