/*
 * Rebuilds the delays tool box group with two entries, clearing old ones first and ignoring the
 * device argument.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class DelaysToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Задержки";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            // The rising-edge drawing is paired with ActivationDelay here, and the falling-edge
            // drawing with ReleaseDelay below. Both entries share 116.75 and 50.
            ToolBoxItems.Add(new ToolBoxData(
                "RisingEdgeDelayDrawing",
                ActivationDelay.TypeNameForLibrary,
                ActivationDelay.HelpTopic,
                typeof(ActivationDelay),
                116.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "FallingEdgeDelayDrawing",
                ReleaseDelay.TypeNameForLibrary,
                ReleaseDelay.HelpTopic,
                typeof(ReleaseDelay),
                116.75,
                50));
        }
    }
}
