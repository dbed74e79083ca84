/*
 * Rebuilds the comparison-operations tool box group with eight entries. The six plain comparisons
 * share the numbers 66.75 and 50, and the two hysteresis variants after them use 91.75 and 75.
 * Each call clears the collection first, so the group reflects only the latest call, and the
 * device argument is never read. Items appear in the order they are added, and any bound view sees
 * that order through ToolBoxItems.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class ComparisonToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Операции сравнения";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            // Without this clear, a second call would leave sixteen entries, each type listed
            // twice.
            ToolBoxItems.Clear();

            // Each ToolBoxData receives a drawing name, library name, help topic, element type and
            // two numbers, in that argument order.
            ToolBoxItems.Add(new ToolBoxData(
                "EqualDrawing",
                Equal.TypeNameForLibrary,
                Equal.HelpTopic,
                typeof(Equal),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "NotEqualDrawing",
                NotEqual.TypeNameForLibrary,
                NotEqual.HelpTopic,
                typeof(NotEqual),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "GreaterDrawing",
                Greater.TypeNameForLibrary,
                Greater.HelpTopic,
                typeof(Greater),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "GreaterOrEqualDrawing",
                GreaterOrEqual.TypeNameForLibrary,
                GreaterOrEqual.HelpTopic,
                typeof(GreaterOrEqual),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "LessDrawing",
                Less.TypeNameForLibrary,
                Less.HelpTopic,
                typeof(Less),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "LessOrEqualDrawing",
                LessOrEqual.TypeNameForLibrary,
                LessOrEqual.HelpTopic,
                typeof(LessOrEqual),
                66.75,
                50));
            // The two hysteresis comparisons get larger numbers than the six simple comparisons
            // above them.
            ToolBoxItems.Add(new ToolBoxData(
                "GreaterWithHysteresisDrawing",
                GreaterWithHysteresis.TypeNameForLibrary,
                GreaterWithHysteresis.HelpTopic,
                typeof(GreaterWithHysteresis),
                91.75,
                75));
            ToolBoxItems.Add(new ToolBoxData(
                "LessWithHysteresisDrawing",
                LessWithHysteresis.TypeNameForLibrary,
                LessWithHysteresis.HelpTopic,
                typeof(LessWithHysteresis),
                91.75,
                75));
        }
    }
}
