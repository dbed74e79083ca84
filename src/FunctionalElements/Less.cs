/*
 * Less-than comparison block: a ComparisonElement that sets only its names, help page, the Less
 * function ID and the "<" symbol. Its record comes from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Less : ComparisonElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Меньше"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Меньше"; }
        }

        public static string HelpTopic { get { return "blok__menshe_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Less; }
        }

        public Less(DiagramLessViewModel parent) : base(parent)
        {
            FunctionSymbol = "<";
        }
    }
}
