/*
 * Abstract base for input signals. Its bytecode record is the base record plus the SignalID of the
 * signal that SignalListViewModel returns for this ElementIndex, and the added bytes are logged at
 * debug level.
 */
using System.Collections.Generic;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class SourceSignal
        : Signal
    {
        public SourceSignal(DiagramSourceSignalViewModel parent) :
            base(parent)
        { }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            int startOffset = bytecode.Size;
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(SignalListViewModel.GetSignalByElementIndex(ElementIndex).SignalID);

            Log.Logger.Debug(bytecode.ToString(startOffset, bytecode.Size - startOffset));
        }
    }
}
