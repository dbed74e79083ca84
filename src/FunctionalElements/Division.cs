/*
 * Division block shown as "÷". After the common header, its record holds two operand references in
 * fixed order, then the output connector's data type and an integer 0.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Division : AlgebraicElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Деление"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Деление"; }
        }

        public static string HelpTopic { get { return "blok__delenie_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Division; }
        }

        public Division(DiagramDivisionViewModel parent) : base(parent)
        {
            FunctionSymbol = "÷";
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // Argument 0 is written before argument 1; reversing these writes would swap the
            // operands in the record.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);
            bytecode.Add(((DiagramFunctionalElementViewModel) DiagramEntity).GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0));
            bytecode.Add(0);
        }
    }
}
