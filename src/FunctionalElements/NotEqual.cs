/*
 * Inequality comparison block: a ComparisonElement that sets only its names, help page, the
 * NotEqual function ID and the "≠" symbol. Its record comes from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class NotEqual : ComparisonElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Не равно"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Не равно"; }
        }

        public static string HelpTopic { get { return "blok__ne_ravno_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.NotEqual; }
        }

        public NotEqual(DiagramNotEqualViewModel parent) : base(parent)
        {
            FunctionSymbol = "≠";
        }
    }
}
