/*
 * Greater-or-equal comparison block: a ComparisonElement that sets only its names, help page, the
 * GreaterOrEqual function ID and the "≥" symbol. Its record comes entirely from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class GreaterOrEqual : ComparisonElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Больше или равно"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Больше или равно"; }
        }

        public static string HelpTopic { get { return "blok__bolshe_ili_ravno_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.GreaterOrEqual; }
        }

        public GreaterOrEqual(DiagramGreaterOrEqualViewModel parent) : base(parent)
        {
            FunctionSymbol = "≥";
        }
    }
}
