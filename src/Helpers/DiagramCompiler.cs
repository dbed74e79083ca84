/*
 * Turns the device's diagram of functional elements and connections into a Bytecode object.
 * Compile first rewrites a working copy of the connections so that every path through a linked
 * internal sink and internal source signal becomes one direct connection. It then validates each
 * element and orders the elements with a depth-first topological sort (VisitNode), which keeps
 * temporary and permanent marks on each element's FunctionalElement attributes. Finally it numbers
 * the elements and variables and emits them in that order. When the caller supplies an error list,
 * failures are collected there and the offending item is flagged IsInvalid; when it doesn't, the
 * first failure is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Tumbleweed.FunctionalElements;
using static Tumbleweed.Models.Project;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Keeps only the device view model between calls; each Compile builds fresh working lists, but
    /// the marks, IsInvalid flags and bytecode indices it writes stay on the elements themselves.
    /// </summary>
    class DiagramCompiler
    {
        /// <summary>
        /// Supplies the connections, functional elements, internal sink signals, project input
        /// signal lists and the type, subtype and version used for the support check.
        /// </summary>
        private readonly DeviceViewModel deviceViewModel;
        private const int MaxDistanceToInput = 2000;

        public DiagramCompiler(DeviceViewModel deviceVM)
        {
            Log.Logger.Debug("Create DiagramCompiler instance");
            this.deviceViewModel = deviceVM;
        }

        /// <summary>
        /// Depth-first visit along output connections. A node is prepended to sortedElements only
        /// after every element it feeds has been visited, so the list ends with each producer ahead
        /// of its consumers. Example: A feeds B, B feeds C, and C is visited first; this gives [C],
        /// then visiting A reaches B (C is already permanent), yielding [B, C] and then [A, B, C].
        /// </summary>
        private void VisitNode(IEnumerable<DiagramConnectionViewModel> connections, DiagramFunctionalElementViewModel node, IList<DiagramFunctionalElementViewModel> sortedElements)
        {
            var attributes = (FunctionalElement)node.Attributes; 

            if (!attributes.HasPermanentMark())
            { 
                // A temporary mark means the node is still on the current recursion path, so
                // reaching it again closes a cycle; the exception names this node.
                if (attributes.HasTemporaryMark())
                {
                    throw new DiagramViewModel.LoopFound(new List<DiagramItemViewModelBase> { node });
                }
  
                attributes.SetTemporaryMark();

                foreach (var outputConnection in GetOutputConnectionsOfItem(connections, node))
                {
                    VisitNode(connections, 
                        outputConnection.SinkConnector.ParentElement, 
                        sortedElements);
                }

                // From here on, later visits from other paths or from the loop in Compile skip
                // this node.
                attributes.SetPermanentMark();
                sortedElements.Insert(0, node);
            }
        }

        /// <summary>
        /// Get all connections connecting to element's inputs.
        /// </summary>
        /// <param name="connections">The connections collection</param>
        /// <param name="item">The element</param>
        /// <returns>The connections connecting to the element's inputs</returns>
        private IEnumerable<DiagramConnectionViewModel> GetInputConnectionsOfItem(
            IEnumerable<DiagramConnectionViewModel> connections, 
            DiagramFunctionalElementViewModel item)
        {
            // Ordering by sink index makes the arguments built in Compile follow the element's
            // input order; input 0 comes first.
            return connections
                .Where(conn => conn.IsConnectedToInput(item))
                .OrderBy(conn => conn.SinkConnector.Index);
        }

        /// <summary>
        /// Get all connections originated in element's output.
        /// </summary>
        /// <param name="connections">The connections collection</param>
        /// <param name="item">The element</param>
        /// <returns>The connections originated in the element's outputs</returns>
        private IEnumerable<DiagramConnectionViewModel> GetOutputConnectionsOfItem(
            IEnumerable<DiagramConnectionViewModel> connections, 
            DiagramFunctionalElementViewModel item)
        {
            // Unordered, so VisitNode recurses in the order of the connection list; callers here
            // only need membership.
            return connections
                .Where(conn => conn.IsConnectedToOutput(item));
        }

        /// <summary>
        /// Passes only if every visible input is the sink of at least one connection; hidden inputs
        /// are ignored, and an element without visible inputs always passes.
        /// </summary>
        private bool CheckElementInputs(IEnumerable<DiagramConnectionViewModel> connections, 
            DiagramFunctionalElementViewModel item)
        {
            var sinks = GetInputConnectionsOfItem(connections, item)
                .Select(source => source.SinkConnector);

            return item.Inputs
                    .Where(input => input.IsVisible)
                    .All(input => sinks.Contains(input));
        }

        /// <summary>
        /// Same rule as for inputs: each visible output must be the source of some connection, so a
        /// dangling visible output fails.
        /// </summary>
        private bool CheckElementOutputs(IEnumerable<DiagramConnectionViewModel> connections, 
            DiagramFunctionalElementViewModel item)
        {
            var sources = GetOutputConnectionsOfItem(connections, item)
                .Select(source => source.SourceConnector);

            return item.Outputs
                    .Where(output => output.IsVisible)
                    .All(output => sources.Contains(output));
        }

        /// <summary>
        /// Runs the checks in a fixed order and throws on the first failure, so one element yields
        /// at most one error per compile. Each exception carries the item as its only entry, which
        /// the catch in Compile relies on.
        /// </summary>
        private void CheckElementConnections(IEnumerable<DiagramConnectionViewModel> connections, DiagramFunctionalElementViewModel item)
        {
            Log.Logger.Debug($"CheckElementsConnections(): item {item::ItemName}");

            // Clears a flag left by an earlier compile; Compile sets it again if this element
            // fails.
            item.IsInvalid = false;

            // Runs before the connection checks, so an unsupported element is reported as
            // unsupported even when it is also unconnected.
            if (!item.IsSupported(deviceViewModel.Type, deviceViewModel.Subtype, deviceViewModel.Version))
            {
                throw new DiagramViewModel.UnsupportedFunctionalElement(new List<DiagramItemViewModelBase> { item });
            }

            if (!CheckElementInputs(connections, item))
            {
                throw new DiagramViewModel.ElementsWithUnconnectedInputs(new List<DiagramItemViewModelBase> { item });
            }

            if (!CheckElementOutputs(connections, item))
            {
                throw new DiagramViewModel.ElementsWithUnconnectedOutputs(new List<DiagramItemViewModelBase> { item });
            }

            // Source signals return early once resolved, so none of the later type checks apply to
            // them.
            if (item is DiagramBinarySourceSignalViewModel diagramBinarySourceSignalViewModel)
            {
                var elementIndex = ((SourceSignal)diagramBinarySourceSignalViewModel.Attributes).ElementIndex;

                // An ElementIndex of -1 means no signal has been chosen for the block.
                if (elementIndex == -1)
                {
                    throw new DiagramViewModel.UnselectedDigitalInputs(new List<DiagramItemViewModelBase> { item });
                }

                // The element index is mapped to a signal ID through the signal list, and that ID
                // must exist among the project's binary input signals, or UnknownSignals is
                // thrown.
                var signalListItem = SignalListViewModel.GetSignalByElementIndex(elementIndex);
                var inputSignal = deviceViewModel.Project.DeviceBinaryInputSignals.FirstOrDefault(signal => signal.ID == signalListItem.SignalID);

                if (inputSignal == null)
                {
                    throw new DiagramViewModel.UnknownSignals(new List<DiagramItemViewModelBase> { item });
                }

                // Records in the project that this input signal is referenced by the diagram.
                inputSignal.IsUsed = true;
                return;
            }
            
            if (item is DiagramAnalogSourceSignalViewModel diagramAnalogSourceSignalViewModel)
            {
                var elementIndex = ((SourceSignal)diagramAnalogSourceSignalViewModel.Attributes).ElementIndex;

                if (elementIndex == -1)
                {
                    throw new DiagramViewModel.UnselectedAnalogInputs(new List<DiagramItemViewModelBase> { item });
                }

                var signalListItem = SignalListViewModel.GetSignalByElementIndex(elementIndex);
                var inputSignal = deviceViewModel.Project.DeviceAnalogInputSignals.FirstOrDefault(signal => signal.ID == signalListItem.SignalID);

                if (inputSignal == null)
                {
                    throw new DiagramViewModel.UnknownSignals(new List<DiagramItemViewModelBase> { item });
                }
                
                inputSignal.IsUsed = true;
                return;
            }

            // Sink signals need only a chosen index; they are not looked up in the project.
            if (item is DiagramBinarySinkSignalViewModel diagramBinarySinkSignalViewModel)
            {
                if (((SinkSignal)diagramBinarySinkSignalViewModel.Attributes).ElementIndex == -1)
                {
                    throw new DiagramViewModel.UnselectedFirmwareOutputSignals(new List<DiagramItemViewModelBase> { item });
                }
            }
            
            if (item is DiagramInternalSourceSignalViewModel diagramInternalSourceSignalViewModel)
            {
                if (!((InternalSourceSignal)diagramInternalSourceSignalViewModel.Attributes).IsAssociated)
                {
                    throw new DiagramViewModel.DisassociatedInternalInputs(new List<DiagramItemViewModelBase> { item });
                }
            }
            
            if (item is DiagramInternalSinkSignalViewModel diagramInternalSinkSignalViewModel)
            {
                if (!((InternalSinkSignal)diagramInternalSinkSignalViewModel.Attributes).IsAssociated)
                {
                    throw new DiagramViewModel.DisassociatedInternalOutputs(new List<DiagramItemViewModelBase> { item });
                }
            }
            
            // A variable block whose attributes are not associated is reported as an unused
            // variable.
            if (item is DiagramVariableViewModel diagramVariableViewModel)
            {
                if (!((Variable)diagramVariableViewModel.Attributes).IsAssociated)
                {
                    throw new DiagramViewModel.UnusedVariable(new List<DiagramItemViewModelBase> { item });
                }
            }
            
            // A value block without an association is reported as referring to an undeclared
            // variable.
            if (item is DiagramVariableValueViewModel diagramVariableValueViewModel)
            {
                if (!((VariableValue)diagramVariableValueViewModel.Attributes).IsAssociated)
                {
                    throw new DiagramViewModel.UndeclaredVariable(new List<DiagramItemViewModelBase> { item });
                }
            }
        }

        /// <summary>
        /// With a null errorList, the first error propagates out of Compile. Otherwise errors are
        /// appended and compiling continues. Code generation still runs only while the list stays
        /// empty, including any entries the caller put there beforehand.
        /// </summary>
        public Bytecode Compile(IList<DiagramViewModel.Exception> errorList)
        {
            Log.Logger.Info("Compiling diagram.");

            // Returned as created, without elements, if errors stop code generation.
            var bytecode = new Bytecode();

            var everyItem = new List<DiagramFunctionalElementViewModel>();
            var orderedItems = new List<DiagramFunctionalElementViewModel>();

            // Create a copy, to avoid corrupting the connection collection of the DeviceViewModel
            var originalConnections = new List<DiagramConnectionViewModel>(deviceViewModel.Connections);

            // Each pass replaces connections into internal sinks. Example: A feeds internal sink
            // S, S is associated with internal source T, and T feeds B. Pass 1 emits A→B and drops
            // T→B. Pass 2 finds no internal sink and ends the loop.
            bool hasConnectionToInternalSignal = false;
            int passes = 0;
            do
            {
                // Each pass reads the previous pass's result and builds a new list, so
                // replacements made in one pass are seen in the next.
                var currentConnections = new List<DiagramConnectionViewModel>();
                hasConnectionToInternalSignal = false;

                foreach (DiagramConnectionViewModel connection1 in originalConnections)
                {
                    // A connection whose sink is an internal sink signal is not kept. Instead, one
                    // bypass connection is created for each downstream connection leaving each
                    // internal source associated with that sink.
                    var currentSinkDiagramInternalSignal = connection1.SinkConnector.ParentElement as DiagramInternalSinkSignalViewModel;

                    if (currentSinkDiagramInternalSignal != null)
                    {
                        hasConnectionToInternalSignal = true;

                        foreach (InternalSourceSignal node in ((InternalSinkSignal)currentSinkDiagramInternalSignal.Attributes).AssociatedInputs)
                        {
                            // Downstream connections are looked up in the device's own collection,
                            // not in the working list.
                            foreach (var connection2 in deviceViewModel.Connections)
                            {
                                if (connection2.IsConnectedToOutput((DiagramInternalSourceSignalViewModel)node.DiagramEntity))
                                {
                                    // The bypass keeps the real producer (connection1's source)
                                    // and the real consumer (connection2's sink).
                                    var newConnection = new DiagramConnectionViewModel(connection1.Diagram)
                                    {
                                        SinkConnector = connection2.SinkConnector,
                                        SourceConnector = connection1.SourceConnector
                                    };

                                    currentConnections.Add(newConnection);
                                    Log.Logger.Debug("Compile(): " +
                                        $"connection1.Source={connection1.SourceConnector.ParentElement.GetType().Name}, " +
                                        $"connection1.Sink={connection1.SinkConnector.ParentElement.GetType().Name}, " +
                                        $"connection2.Source={connection2.SourceConnector.ParentElement.GetType().Name}, " +
                                        $"connection2.Sink={connection2.SinkConnector.ParentElement.GetType().Name}, " +
                                        $"newConnection.Source={newConnection.SourceConnector.ParentElement.GetType().Name}, " +
                                        $"newConnection.Sink={newConnection.SinkConnector.ParentElement.GetType().Name}");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Connections leaving an internal source are dropped; the bypass
                        // connections stand in for them. All other connections pass through
                        // unchanged.
                        if (!(connection1.SourceConnector.ParentElement is DiagramInternalSourceSignalViewModel))
                        {
                            currentConnections.Add(connection1);
                        }
                    }
                }

                // Once the loop ends, the list has no connection whose sink is an internal sink,
                // and the final pass has removed those whose source is an internal source.
                originalConnections = currentConnections;

                // A chain resolves one internal link a pass, so more passes than internal outputs
                // mean the internal signals feed themselves.
                if (hasConnectionToInternalSignal && ++passes > deviceViewModel.InternalSinkSignals.Count())
                {
                    // Thrown outside any catch, so this loop error propagates even when an
                    // errorList is supplied. It names every internal sink because no single
                    // culprit is known.
                    throw new DiagramViewModel.LoopFound(deviceViewModel.InternalSinkSignals.Cast<DiagramItemViewModelBase>().ToList());
                }
            } while (hasConnectionToInternalSignal);

            // Internal signals are only checked for association. Every other element is validated
            // and joins everyItem for sorting. InitializeForCompiler runs for every item first, so
            // no mark of an earlier compile is left on an item that fails its checks.
            foreach (DiagramFunctionalElementViewModel item in deviceViewModel.FunctionalElements)
            {
                // Each element has its own try, so one failing element does not stop the others
                // from being checked.
                try
                {
                    ((FunctionalElement)item.Attributes).InitializeForCompiler();
                    // We don't want to add internal signals to the orderedItems 
                    // because they are not really blocks

                    var diagramInternalSourceSignalViewModel = item as DiagramInternalSourceSignalViewModel;
                    if (diagramInternalSourceSignalViewModel != null)
                    {
                        if (!((InternalSourceSignal)diagramInternalSourceSignalViewModel.Attributes).IsAssociated)
                        {
                            throw new DiagramViewModel.DisassociatedInternalInputs(new List<DiagramItemViewModelBase> { item });
                        }
                    }
                    else
                    {
                        var diagramInternalSinkSignalViewModel = item as DiagramInternalSinkSignalViewModel;
                        if (diagramInternalSinkSignalViewModel != null)
                        {
                            if (!((InternalSinkSignal)diagramInternalSinkSignalViewModel.Attributes).IsAssociated)
                            {
                                throw new DiagramViewModel.DisassociatedInternalOutputs(new List<DiagramItemViewModelBase> { item });
                            }
                        }
                        else
                        {
                            // Added before its checks run, so even an element that fails still
                            // takes part in the sort below.
                            everyItem.Add(item);
                            CheckElementConnections(originalConnections, item);
                        }
                    }
                }
                catch (DiagramViewModel.Exception checkException)
                {
                    // The item that failed is the exception's first entry.
                    var failedItem = checkException.DiagramItems.FirstOrDefault() as DiagramFunctionalElementViewModel;
                    
                    Log.Logger.Debug($"Compile(): error \"{checkException.Message}\"" + 
                        $" in item with Name={((FunctionalElement)failedItem.Attributes).Name}, " +
                        $"Index={((FunctionalElement)failedItem.Attributes).IndexForBytecode}");
                    
                    // Without a list to collect into, the first validation error aborts the
                    // compile.
                    if (errorList == null)
                    {
                        throw checkException;
                    }

                    failedItem.IsInvalid = true;
                    errorList.Add(checkException);
                }
            }

            try
            {
                // Restarts the depth-first search from the first unmarked element until every
                // element is permanently marked. Each VisitNode call marks at least its start
                // node, so the loop makes progress.
                while (!everyItem.All(item => ((FunctionalElement)item.Attributes).HasPermanentMark()))
                {
                    // A failure inside VisitNode leaves this loop, so at most one loop error is
                    // reported per compile.
                    var unmarkedItem = everyItem.FirstOrDefault(item => ((FunctionalElement)item.Attributes).IsUnmarked());
                    VisitNode(originalConnections, unmarkedItem, orderedItems);
                }
            }
            catch (DiagramViewModel.Exception visitNodeException)
            {
                // DiagramItems may be null or may not hold a functional element; in that case only
                // the message is logged and no item is flagged.
                var item = visitNodeException.DiagramItems?.FirstOrDefault() as DiagramFunctionalElementViewModel;
                if (item == null)
                {
                    Log.Logger.Debug($"Compile(): error \"{visitNodeException.Message}\"");
                }
                else
                {
                    Log.Logger.Debug($"Compile(): error \"{visitNodeException.Message}\"" +
                        $" in item with Name={((FunctionalElement)item.Attributes).Name}, " +
                        $"Index={((FunctionalElement)item.Attributes).IndexForBytecode}");
                }


                if (errorList == null)
                {
                    throw visitNodeException;
                }

                errorList.Add(visitNodeException);

                if (item != null)
                {
                    item.IsInvalid = true;
                }
            }

            // Indices and bytecode are produced only if no error has been recorded so far.
            if(errorList == null || !errorList.Any())
            { 
                // Equals the number of validated non-internal elements, since the sort placed all
                // of them in orderedItems.
                uint numberOfElements = (uint)orderedItems.Count();



                // index numbers every element in sorted order, and each variable type keeps its
                // own counter. Example: Boolean, Integer, Boolean in that order get element
                // indices 0, 1, 2, Boolean variable indices 0 and 1, and Integer variable index 0.
                int index = 0;
                int indexOfBooleanVariable = 0;
                int indexOfIntegerVariable = 0;
                int indexOfRealVariable = 0;

                // All indices are assigned before any element is emitted, so the argument lists
                // built below can refer to any element's index.
                foreach (DiagramFunctionalElementViewModel item in orderedItems)
                {
                    ((FunctionalElement)item.Attributes).IndexForBytecode = index++;

                    var booleanVariable = item.Attributes as BooleanVariable;
                    if(booleanVariable != null)
                    {
                        booleanVariable.IndexOfVariableForBytecode = indexOfBooleanVariable++;
                        bytecode.Store(booleanVariable);
                    }
                    else
                    {
                        var integerVariable = item.Attributes as IntegerVariable;
                        if (integerVariable != null)
                        {
                            integerVariable.IndexOfVariableForBytecode = indexOfIntegerVariable++;
                            bytecode.Store(integerVariable);
                        }
                        else
                        {
                            var realVariable = item.Attributes as RealVariable;
                            if (realVariable != null)
                            {
                                realVariable.IndexOfVariableForBytecode = indexOfRealVariable++;
                                bytecode.Store(realVariable);
                            }
                        }
                    }
                }

                // Called once, after every variable has been stored and before the element count
                // and the elements are added.
                bytecode.AddVariables();

                bytecode.Add(numberOfElements);
              
                foreach (DiagramFunctionalElementViewModel item in orderedItems)
                {
                    // Each input connection becomes an argument holding the producer's bytecode
                    // index, its output index and its initial data type, in input order. Example:
                    // input 0 fed by output 1 of element 2 gives {2, 1, type}.
                    var arguments = GetInputConnectionsOfItem(originalConnections, item).Select(inputConnection => 
                        new FunctionalElement.FunctionArgument
                        { ElementIndexForBytecode = ((FunctionalElement)inputConnection.SourceConnector.ParentElement.Attributes).IndexForBytecode, 
                            OutputIndex = inputConnection.SourceConnector.Index, 
                            DataType = inputConnection.SourceConnector.InitialDataType }).ToList();

                    // An error here flags the element and moves on, so the returned bytecode can
                    // lack elements when an errorList is given.
                    try
                    {
                        bytecode.Add((FunctionalElement)item.Attributes, arguments);
                    }
                    catch (DiagramViewModel.Exception addException)
                    {
                        if (errorList == null)
                        {
                            throw addException;
                        }

                        item.IsInvalid = true;
                        errorList.Add(addException);
                    }
                }

                // Runs last, after all elements have been added.
                bytecode.InsertHeading();
                // diagram as text
                Log.Logger.Debug($"Compiled code:");
                Log.Logger.Debug(bytecode.ToString());
            }

            // Summary only; errors are numbered from 1 in the order they were added.
            if (errorList == null || !errorList.Any())
            {
                Log.Logger.Info($"Done without errors.");
            }
            else
            {
                Log.Logger.Info($"Done with {errorList.Count} errors.");
                int i = 1;
                foreach (var details in errorList)
                {
                    Log.Logger.Error($"Compiler error {i}: " + details.Message);
                    i++;
                }
            }

            // Returned even when errors were recorded, so callers must check errorList before
            // using it.
            return bytecode;
        }
    }
}
