/*
 * Rebuilds the flip-flops tool box group with the two flip-flop types, each at 66.75 and 50. The
 * device argument has no effect.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class FlipflopToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Триггеры";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            // Clearing first means two calls still leave exactly two entries rather than four.
            ToolBoxItems.Clear();

            ToolBoxItems.Add(new ToolBoxData(
                "RSFlipflopDrawing",
                RSFlipflop.TypeNameForLibrary,
                RSFlipflop.HelpTopic,
                typeof(RSFlipflop),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "RSMFlipflopDrawing",
                RSMFlipflop.TypeNameForLibrary,
                RSMFlipflop.HelpTopic,
                typeof(RSMFlipflop),
                66.75,
                50));
        }
    }
}
