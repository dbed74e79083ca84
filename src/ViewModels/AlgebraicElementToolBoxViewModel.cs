/*
 * Fills the algebraic-operations tool box group with five entries, one per element type. Each
 * entry is built from a drawing name, the type's library name and help topic, the element type
 * itself, and two numbers.
 */
using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    class AlgebraicElementToolBoxViewModel : ToolBoxViewModel
    {
        public override string Header => "Алгебраические операции";

        /// <summary>
        /// The method clears the list before adding, so repeated calls rebuild it rather than
        /// append duplicates. The device argument is not read here, so every device gets the same
        /// five entries.
        /// </summary>
        public override void UpdateItems(DeviceViewModel deviceVM)
        {
            ToolBoxItems.Clear();

            ToolBoxItems.Add(new ToolBoxData(
                "MultiplicationDrawing",
                Multiplication.TypeNameForLibrary,
                Multiplication.HelpTopic,
                typeof(Multiplication),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "AdditionDrawing",
                Addition.TypeNameForLibrary,
                Addition.HelpTopic,
                typeof(Addition),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "SubtractionDrawing",
                Subtraction.TypeNameForLibrary,
                Subtraction.HelpTopic,
                typeof(Subtraction),
                66.75,
                50));
            ToolBoxItems.Add(new ToolBoxData(
                "DivisionDrawing",
                Division.TypeNameForLibrary,
                Division.HelpTopic,
                typeof(Division),
                66.75,
                50));
            // Modulus is the only entry here whose last number is 25 instead of 50.
            ToolBoxItems.Add(new ToolBoxData(
                "ModulusDrawing",
                Modulus.TypeNameForLibrary,
                Modulus.HelpTopic,
                typeof(Modulus),
                66.75,
                25));
        }
    }
}
