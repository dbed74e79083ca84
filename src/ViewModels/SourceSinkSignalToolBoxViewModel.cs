/*
 * Rebuilds the inputs and outputs tool box group with twelve entries in six pairs. The first three
 * pairs are binary, internal and analog source/sink signals. The last three pair each
 * variable-value element with its variable element, for the boolean, integer and real types. Every
 * entry shares the first number 133.25; the binary and internal entries use 25 as the last number,
 * while the analog and variable entries use 50. The collection is cleared first and the device
 * argument is unused, so each call produces the same list.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class SourceSinkSignalToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Входы и выходы";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            // Without this clear, a second call would leave twenty-four entries, every element
            // type listed twice.
            ToolBoxItems.Clear();

            // Each source entry is followed directly by its matching sink entry, so the group
            // lists them side by side in source-then-sink order.
            ToolBoxItems.Add(new ToolBoxData(
                "BinarySourceSignalDrawing",
                BinarySourceSignal.TypeNameForLibrary,
                BinarySourceSignal.HelpTopic,
                typeof(BinarySourceSignal),
                133.25,
                25));
            ToolBoxItems.Add(new ToolBoxData(
                "BinarySinkSignalDrawing",
                BinarySinkSignal.TypeNameForLibrary,
                BinarySinkSignal.HelpTopic,
                typeof(BinarySinkSignal),
                133.25,
                25));
            ToolBoxItems.Add(new ToolBoxData(
                "InternalSourceSignalDrawing",
                InternalSourceSignal.TypeNameForLibrary,
                InternalSourceSignal.HelpTopic,
                typeof(InternalSourceSignal),
                133.25,
                25));
            ToolBoxItems.Add(new ToolBoxData(
                "InternalSinkSignalDrawing",
                InternalSinkSignal.TypeNameForLibrary,
                InternalSinkSignal.HelpTopic,
                typeof(InternalSinkSignal),
                133.25,
                25));
            // From here on, the last number rises from 25 to 50, starting with the analog signals.
            ToolBoxItems.Add(new ToolBoxData(
                "AnalogSourceSignalDrawing",
                AnalogSourceSignal.TypeNameForLibrary,
                AnalogSourceSignal.HelpTopic,
                typeof(AnalogSourceSignal),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "AnalogSinkSignalDrawing",
                AnalogSinkSignal.TypeNameForLibrary,
                AnalogSinkSignal.HelpTopic,
                typeof(AnalogSinkSignal),
                133.25,
                50));
            // For each data type, the value entry comes before the plain variable entry: boolean
            // here, then integer, then real.
            ToolBoxItems.Add(new ToolBoxData(
                "BooleanVariableValueDrawing",
                BooleanVariableValue.TypeNameForLibrary,
                BooleanVariableValue.HelpTopic,
                typeof(BooleanVariableValue),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "BooleanVariableDrawing",
                BooleanVariable.TypeNameForLibrary,
                BooleanVariable.HelpTopic,
                typeof(BooleanVariable),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "IntegerVariableValueDrawing",
                IntegerVariableValue.TypeNameForLibrary,
                IntegerVariableValue.HelpTopic,
                typeof(IntegerVariableValue),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "IntegerVariableDrawing",
                IntegerVariable.TypeNameForLibrary,
                IntegerVariable.HelpTopic,
                typeof(IntegerVariable),
                133.25,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "RealVariableValueDrawing",
                RealVariableValue.TypeNameForLibrary,
                RealVariableValue.HelpTopic,
                typeof(RealVariableValue),
                133.25,
                50));
            // The real variable entry is added last, so it ends the group.
            ToolBoxItems.Add(new ToolBoxData(
                "RealVariableDrawing",
                RealVariable.TypeNameForLibrary,
                RealVariable.HelpTopic,
                typeof(RealVariable),
                133.25,
                50));
        }
    }
}
