/*
 * Rebuilds the logic-elements tool box group with AND, OR, XOR and NOT entries, in that order. The
 * device argument is never consulted, so every device gets the same four.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    sealed class LogicElementToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Логические элементы";

        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            // Clearing first makes repeated calls safe: two calls still leave four items.
            ToolBoxItems.Clear();

            ToolBoxItems.Add(
                new ToolBoxData(
                    "AndGateDrawing",
                    AndGate.TypeNameForLibrary,
                    AndGate.HelpTopic,
                    typeof(AndGate),
                    66.75,
                    50));
            ToolBoxItems.Add(
                new ToolBoxData(
                    "OrGateDrawing",
                    OrGate.TypeNameForLibrary,
                    OrGate.HelpTopic,
                    typeof(OrGate),
                    66.75,
                    50));
            // XOR is the only gate here whose first number is 100 instead of 66.75.
            ToolBoxItems.Add(
                new ToolBoxData(
                    "XorGateDrawing",
                    XorGate.TypeNameForLibrary,
                    XorGate.HelpTopic,
                    typeof(XorGate),
                    100,
                    50));
            // NOT uses 25 as its last number, where the other three gates use 50.
            ToolBoxItems.Add(
                new ToolBoxData(
                    "NotFunctionDrawing",
                    NotFunction.TypeNameForLibrary,
                    NotFunction.HelpTopic,
                    typeof(NotFunction),
                    66.75,
                    25));
        }
    }
}
