/*
 * Equality comparison block: a ComparisonElement that sets only its names, help page, the Equal
 * function ID and the "=" symbol. Its record comes entirely from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Equal : ComparisonElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Равно"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Равно"; }
        }

        public static string HelpTopic { get { return "blok__ravno_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Equal; }
        }

        public Equal(DiagramEqualViewModel parent) : base(parent)
        {
            FunctionSymbol = "=";
        }
    }
}
