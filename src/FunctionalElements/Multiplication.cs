/*
 * Multiplication block shown as "x". After the common header, its record holds the output data
 * type, an integer count fixed at 0, and then all input references in one list.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Multiplication : AlgebraicElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Умножение"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Умножение"; }
        }

        public static string HelpTopic { get { return "blok__umnozhenie_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Multiplication; }
        }

        public Multiplication(DiagramMultiplicationViewModel parent) : base(parent)
        {
            FunctionSymbol = "x";
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // The output type comes from connector 0 of the attached view model, which must be a
            // DiagramFunctionalElementViewModel for the cast to succeed.
            bytecode.Add(((DiagramFunctionalElementViewModel) DiagramEntity).GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0));
            bytecode.Add(0);                      //NegativeCountOfInverseFunctionArguments
            bytecode.Add(functionArguments);
        }
    }
}
