/*
 * Greater-than comparison block: a ComparisonElement that sets only its names, help page, the
 * Greater function ID and the ">" symbol. Its record layout comes from the base classes.
 */
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Greater : ComparisonElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Больше"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Больше"; }
        }

        public static string HelpTopic { get { return "blok__bolshe_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Greater; }
        }

        public Greater(DiagramGreaterViewModel parent) : base(parent)
        {
            FunctionSymbol = ">";
        }
    }
}
