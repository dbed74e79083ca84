/*
 * Rebuilds the clocks tool box group with two entries, an alarm clock and a stopwatch, whatever
 * device is passed in.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    class ClockToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Часы";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            ToolBoxItems.Add(new ToolBoxData(
                "AlarmClockDrawing",
                AlarmClock.TypeNameForLibrary,
                AlarmClock.HelpTopic,
                typeof(AlarmClock),
                133.25,
                50));
            // The stopwatch uses its own numbers, 116.75 and 75, against the alarm clock's 133.25
            // and 50.
            ToolBoxItems.Add(new ToolBoxData(
                "StopwatchDrawing",
                Stopwatch.TypeNameForLibrary,
                Stopwatch.HelpTopic,
                typeof(Stopwatch),
                116.75,
                75));
        }
    }
}
