/*
 * Subtraction block shown as "−". After the common header, its record holds argument 0 then
 * argument 1, then the output connector's data type and an integer 0.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Subtraction : AlgebraicElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Вычитание"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Вычитание"; }
        }

        public static string HelpTopic { get { return "blok__vychitanie_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Subtraction; }
        }

        public Subtraction(DiagramSubtractionViewModel parent) : base(parent)
        {
            FunctionSymbol = "−";
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // The order is fixed; the list needs at least two entries, and any beyond index 1 are
            // not written.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);
            bytecode.Add(((DiagramFunctionalElementViewModel) DiagramEntity).GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0));
            bytecode.Add(0);
        }
    }
}
