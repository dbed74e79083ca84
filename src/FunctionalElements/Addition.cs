/*
 * Addition block shown as "+". After the common header, its compiled record holds the output
 * connector's data type, a float bias of 0.0 and the argument list passed in.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Addition : AlgebraicElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Сложение"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Сложение"; }
        }

        public static string HelpTopic { get { return "blok__slozhenie_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Addition; }
        }

        public Addition(DiagramAdditionViewModel parent) : base(parent)
        {
            FunctionSymbol = "+";
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // The data type is read from output connector 0 of the attached view model. That view
            // model must be a DiagramFunctionalElementViewModel, or the cast throws
            // InvalidCastException.
            bytecode.Add(((DiagramFunctionalElementViewModel) DiagramEntity).GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0));
            bytecode.Add(0.0F);                                                                        //Bias
            // The whole argument list is written in one call, not by fixed index, unlike
            // Subtraction and Division.
            bytecode.Add(functionArguments);
        }
    }
}
