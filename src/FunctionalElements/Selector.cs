/*
 * Selection block. After the common header, it writes three input references, then the output data
 * type and an integer 0. The references are written in the order argument 0, argument 2, argument
 * 1, so the record order differs from the argument order.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Selector : FunctionalElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Выбор"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Выбор"; }
        }

        public static string HelpTopic { get { return "blok__vybor_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Selection; }
        }

        public Selector(DiagramSelectorViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            // The list must hold at least three arguments. Index 2 is written before index 1, so
            // reordering these writes changes which input lands in which record slot.
            bytecode.Add(functionArguments[2]);
            bytecode.Add(functionArguments[1]);
            bytecode.Add(((DiagramFunctionalElementViewModel) DiagramEntity).GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0));
            bytecode.Add(0);
        }
    }
}
