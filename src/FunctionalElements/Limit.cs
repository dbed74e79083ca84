/*
 * A limits block: after the common header it writes three arguments in the order 1, 0, 2. Then
 * come the data type of output connector 0, read from the view model, a zero result slot and one
 * false flag byte.
 */
using System.Collections.Generic;
using Tumbleweed.ViewModels;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Limit : FunctionalElement
    {
        public static string TypeNameForLibrary => @"Пределы";
        public static string TypeNameForPropertiesDialogTitle => @"Пределы";
        public static string HelpTopic => @"blok__predely_.htm";

        public override FunctionID FunctionID => FunctionID.Limits;

        public Limit(DiagramLimitViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[1]);
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[2]);
            // The cast requires DiagramEntity to be a DiagramFunctionalElementViewModel; any other
            // type throws InvalidCastException. At least three arguments must be present before
            // this point.
            bytecode.Add((((DiagramFunctionalElementViewModel)DiagramEntity))
                .GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0)); // Тип данных на выходе
            bytecode.Add(0); // Результат
            bytecode.AddAsByte(false); // > Верхняя граница
        }
    }
}
