/*
 * Absolute-value block shown as "abs". It takes one operand, so after the common header its record
 * holds argument 0, the output connector's data type and an integer 0.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class Modulus : AlgebraicElement
    {
        public static string TypeNameForLibrary
        {
            get { return "Модуль"; }
        }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return "Модуль"; }
        }

        public static string HelpTopic { get { return "blok__modul_.htm"; } }

        public override FunctionID FunctionID
        {
            get { return FunctionID.Modulus; }
        }

        public Modulus(DiagramModulusViewModel parent) : base(parent)
        {
            FunctionSymbol = "abs";
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // Only argument 0 is read, so the list needs at least one entry; any further entries
            // are not written.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(((DiagramFunctionalElementViewModel) DiagramEntity).GetConnectorDataType(ViewModels.ConnectorViewModel.ConnectorType.Output, 0));
            bytecode.Add(0);
        }
    }
}
