/*
 * Rebuilds the pulse-shapers tool box group with a rising-edge and a falling-edge shaper, both at
 * 150 and 50. It clears old entries first and ignores the device argument.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class PulseShaperToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Формирователи импульса";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            // The rising-edge entry is added first, so it comes before the falling-edge one in
            // ToolBoxItems.
            ToolBoxItems.Add(new ToolBoxData(
                "RisingEdgePulseShaperDrawing",
                RisingEdgePulseShaper.TypeNameForLibrary,
                RisingEdgePulseShaper.HelpTopic,
                typeof(RisingEdgePulseShaper),
                150,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "FallingEdgePulseShaperDrawing",
                FallingEdgePulseShaper.TypeNameForLibrary,
                FallingEdgePulseShaper.HelpTopic,
                typeof(FallingEdgePulseShaper),
                150,
                50));
        }
    }
}
