using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

using System.Windows.Forms;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Windows along w/Microsoft's MVVM standard and the commands available through the XAML can request help at any
    /// UI element hierarchy level, this class is to make help contact simpler. It uses two custom properties: Filename
    /// and Topic, which allow you to define the external CHM (or compiled HTML) file and root HTML page.
    /// </summary>
    public static class Help
    {
        #region Attached Properties

        /// <summary>
        /// Location of CHM or compiled HTML (.chm) file containing help content
        /// </summary>
        public static readonly DependencyProperty FilenameProperty =
            DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(Help));

        public static string GetFilename(DependencyObject d)
        {
            return (string)d.GetValue(FilenameProperty);
        }

        public static void SetFilename(DependencyObject d, string value)
        {
            d.SetValue(FilenameProperty, value);
        }

        /// <summary>
        /// Top-level HTML help topic to display (optional)
        /// </summary>
        public static readonly DependencyProperty TopicProperty =
            DependencyProperty.RegisterAttached("Topic", typeof(string), typeof(Help));

        public static string GetTopic(DependencyObject d)
        {
            return (string)d.GetValue(TopicProperty);
        }

        public static void SetTopic(DependencyObject d, string value)
        {
            d.SetValue(TopicProperty, value);
        }

        private static int recursionCount = 0;
        private const int recursionLimit = 100;

        /// <summary>
        /// Runs once, on first use of Help. It binds the Help command for every FrameworkElement,
        /// so a help request anywhere reaches CanExecute and Executed.
        /// </summary>
        static Help()
        {
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        /// <summary>
        /// CanExecute stays false where neither the element nor any ancestor has a filename, so the
        /// command keeps routing.
        /// </summary>
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var element = sender as FrameworkElement;

            if (null != element)
            {
                // Don't want this handled, if not defined for this context.
                if (!string.IsNullOrEmpty(FindFilename(element)))
                {
                    args.CanExecute = true;
                }
            }
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // The search starts at OriginalSource, not at sender.
            DependencyObject source = args.OriginalSource as DependencyObject;
            string filename = FindFilename(source);
            if (!string.IsNullOrEmpty(filename))
            {
                // The topic is read only from the original source and not searched on ancestors,
                // so it can be null while the filename comes from a parent.
                string topic = GetTopic(source);
                Log.Logger.Debug("Help: filename=\"" + filename + "\", topic=\"" + topic + "\"");
                System.Windows.Forms.Help.ShowHelp(null, filename, HelpNavigator.Topic, topic);
            }
        }
        
        private static string FindFilename(DependencyObject element)
        {
            string filename = null;

            // Static counter shared by all calls. It is decremented on every return, so it is back
            // at zero after each search. Past 100 levels the search stops and yields null.
            ++recursionCount;

            // Arbitrary recursion count here: walking up the visual tree should
            // never recurse deeper than it is physically possible, which is in
            // the tens, at most. We just recurse up the tree until we can show some help.
            if (recursionCount <= recursionLimit && null != element)
            {
                filename = GetFilename(element);
                if (string.IsNullOrEmpty(filename))
                {
                    // Not found here, so ask the visual parent (the logical one for a content
                    // element such as a Hyperlink); a null parent at the root ends the search.
                    filename = FindFilename(element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element));
                }
            }

            --recursionCount;

            return filename;
        }
        #endregion
    }
}
