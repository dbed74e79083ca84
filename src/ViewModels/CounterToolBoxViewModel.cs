/*
 * Rebuilds the counters tool box group with three entries: the general counter first, then the
 * down and up counters. The device argument is unused.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class CounterToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Счётчики";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            // The general counter's last number, 175, is the largest in this group. The down and
            // up counters both use 100, and all three share 141.75.
            ToolBoxItems.Add(new ToolBoxData(
                "CounterDrawing",
                Counter.TypeNameForLibrary,
                Counter.HelpTopic,
                typeof(Counter),
                141.75,
                175));
            ToolBoxItems.Add(new ToolBoxData(
                "DownCounterDrawing",
                DownCounter.TypeNameForLibrary,
                DownCounter.HelpTopic,
                typeof(DownCounter),
                141.75,
                100));
            ToolBoxItems.Add(new ToolBoxData(
                "UpCounterDrawing",
                UpCounter.TypeNameForLibrary,
                UpCounter.HelpTopic,
                typeof(UpCounter),
                141.75,
                100));
        }
    }
}
