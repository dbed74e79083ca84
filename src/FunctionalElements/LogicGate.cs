/*
 * Base for logic gates. After the LogicElement part, the record holds the inverse-output flag and
 * a front-recognition flag, each one byte, then the full input list.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;
using static Tumbleweed.Helpers.Bytecode;

namespace Tumbleweed.FunctionalElements
{
    abstract internal class LogicGate : LogicElement
    {
        public LogicGate(DiagramLogicGateViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add((byte) (IsInverseOutput ? 0x01 : 0x00));                       //IsInverseOutput
            bytecode.AddAsByte(false);                     //IsFrontRecognition
            bytecode.Add(functionArguments);
        }
    }
}
