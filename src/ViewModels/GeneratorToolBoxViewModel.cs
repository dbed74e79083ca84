/*
 * Rebuilds the generators tool box group. It adds three constant elements (boolean, real and
 * integer) that share 133.25 and 50, followed by a pulse generator at 141.75 and 75. The
 * collection is cleared first and the device argument is never read.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class GeneratorToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Генераторы";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            // Entries appear in the group in the order they are added here, so reordering these
            // calls reorders the items seen through ToolBoxItems.
            ToolBoxItems.Add(new ToolBoxData(
                "BooleanConstantDrawing",
                BooleanConstant.TypeNameForLibrary,
                BooleanConstant.HelpTopic,
                typeof(BooleanConstant),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "RealConstantDrawing",
                RealConstant.TypeNameForLibrary,
                RealConstant.HelpTopic,
                typeof(RealConstant),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "IntegerConstantDrawing",
                IntegerConstant.TypeNameForLibrary,
                IntegerConstant.HelpTopic,
                typeof(IntegerConstant),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "PulseGeneratorDrawing",
                PulseGenerator.TypeNameForLibrary,
                PulseGenerator.HelpTopic,
                typeof(PulseGenerator),
                141.75,
                75));
        }
    }
}
