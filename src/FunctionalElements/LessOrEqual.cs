/*
 * Less-or-equal comparison block: a ComparisonElement that sets only its names, help page, the
 * LessOrEqual function ID and the "≤" symbol. Its record comes entirely from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class LessOrEqual : ComparisonElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Меньше или равно"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Меньше или равно"; }
        }

        public static string HelpTopic { get { return "blok__menshe_ili_ravno_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.LessOrEqual; }
        }

        public LessOrEqual(DiagramLessOrEqualViewModel parent) : base(parent)
        {
            FunctionSymbol = "≤";
        }
    }
}
