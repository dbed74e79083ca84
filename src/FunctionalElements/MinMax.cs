/*
 * A minimum-and-maximum block. Each of its two outputs is written as its connector's data type
 * followed by a zero result slot, the minimum first. Every input argument is then appended at the
 * end.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class MinMax : FunctionalElement
    {
        public static string TypeNameForLibrary => @"Минимум и максимум";
        public static string TypeNameForPropertiesDialogTitle => @"Минимум и максимум";
        public static string HelpTopic => @"blok__minimum_i_maksimum_.htm";

        public override FunctionID FunctionID => FunctionID.MinMax;

        public MinMax(DiagramMinMaxViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(((DiagramFunctionalElementViewModel)DiagramEntity).GetConnectorDataType(
                ViewModels.ConnectorViewModel.ConnectorType.Output, 0)); // Тип данных выхода минимума
            bytecode.Add(0); // Результат для выхода минимума
            bytecode.Add(((DiagramFunctionalElementViewModel)DiagramEntity).GetConnectorDataType(
                ViewModels.ConnectorViewModel.ConnectorType.Output, 1)); // Тип данных выхода максимума
            bytecode.Add(0); // Результат для выхода максимума
            // Because the variable-length input list is placed last, every earlier field stays at
            // a fixed offset from the header. An empty list still emits the four output fields.
            bytecode.Add(functionArguments); // Все входы
        }
    }
}
