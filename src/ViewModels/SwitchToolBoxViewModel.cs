/*
 * Rebuilds the switches tool box group with NOSwitch and NCSwitch entries, both at 150 and 50. It
 * clears earlier entries first and ignores the device argument.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class SwitchToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Ключи";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            // NOSwitch is added before NCSwitch, so it appears first in ToolBoxItems.
            ToolBoxItems.Add(new ToolBoxData(
                "NOSwitchDrawing",
                NOSwitch.TypeNameForLibrary,
                NOSwitch.HelpTopic,
                typeof(NOSwitch),
                150,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "NCSwitchDrawing",
                NCSwitch.TypeNameForLibrary,
                NCSwitch.HelpTopic,
                typeof(NCSwitch),
                150,
                50));
        }
    }
}
