/*
 * Rebuilds the miscellaneous tool box group. The selector, min/max and limit entries are always
 * added, and a PID controller entry is appended only for one device type. This is the only group
 * here whose contents depend on the device passed in.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class MiscellaneousToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Разное";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            ToolBoxItems.Add(new ToolBoxData(
                "SelectorDrawing",
                Selector.TypeNameForLibrary,
                Selector.HelpTopic,
                typeof(Selector),
                116.75,
                75));
            ToolBoxItems.Add(new ToolBoxData(
                "MinMaxDrawing",
                MinMax.TypeNameForLibrary,
                MinMax.HelpTopic,
                typeof(MinMax),
                91.75,
                75));
            ToolBoxItems.Add(new ToolBoxData(
                "LimitDrawing",
                Limit.TypeNameForLibrary,
                Limit.HelpTopic,
                typeof(Limit),
                116.75,
                75));

            // This reads deviceVM.Type, so a null deviceVM throws here. Other device types end up
            // with three entries, and IrisDin ends with four, the PID entry last at 166.75 by 200.
            if (deviceVM.Type == DeviceViewModel.DeviceType.IrisDin)
            {
                ToolBoxItems.Add(new ToolBoxData(
                    "PIDControllerDrawing",
                    PIDController.TypeNameForLibrary,
                    PIDController.HelpTopic,
                    typeof(PIDController),
                    166.75,
                    200));
            }
        }
    }
}
