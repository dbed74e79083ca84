/*
 * Holds the state of one open project: the device view model, the project model, the toolbox list
 * and the oscillograph. Initialize binds a loaded project. PrepareProjectForSaving compiles the
 * diagrams and writes bytecode, diagram XML and output signal lists back into it.
 * UpdateAlgorithmState decodes state data sent by the device into variables and element outputs,
 * but only when its leading hash matches latestBytecodeHash, the hash of the bytecode last loaded
 * or compiled. ExecuteBytecode compiles and runs the diagrams locally in simulation mode. A mutex
 * serializes Initialize, saving and state updates.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using Tumbleweed.Models;

namespace Tumbleweed.ViewModels
{
    sealed internal class ProjectViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// "u" is the .NET universal sortable date/time pattern, as in 2000-01-31 13:45:00Z.
        /// </summary>
        public const string TimeFormatString = "u";

        DeviceViewModel device;

        bool hasUnsavedChanges;
        TypeOfOperationMode operationMode = TypeOfOperationMode.Editing;
        Models.Project project;
        AlgorithmEditor algorithmEditor;
        /// <summary>
        /// Initialize replaces this object, so anyone still holding the old reference keeps the old
        /// instance.
        /// </summary>
        public Oscillograph Oscillograph = new Oscillograph();

        public event PropertyChangedEventHandler PropertyChanged;

        public DeviceViewModel Device 
        {
            get { return device; }
            // ToolBoxViewModels is a property initializer, so it is filled before the constructor
            // body first sets Device. The new device must be non-null and have at least one
            // diagram, because the first one is selected.
            set 
            {
                if (device != value)
                {
                    device = value;
                    foreach(var tbvm in ToolBoxViewModels)
                    {
                        tbvm.UpdateItems(Device);
                    }
                    Device.SelectedDiagram = Device.DiagramCollection[0];
                    NotifyPropertyChanged();
                }
            }
        }

        public bool HasUnsavedChanges
        {
            get => hasUnsavedChanges;
            // Only a real change acts. Setting true also marks the algorithm editor, if there is
            // one. Setting false clears the device's flag but leaves the editor's flag as it is.
            set 
            {
                if (hasUnsavedChanges != value)
                {
                    if (value == true)
                    {
                        if (algorithmEditor != null)
                        {
                            algorithmEditor.HasUnsavedChanges = true;
                        }
                    }
                    else
                    {
                        Device.HasUnsavedChanges = false;
                    }
                    hasUnsavedChanges = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool HasInvalidSignals => Device.HasInvalidSignals;

        public TypeOfOperationMode OperationMode
        {
            get => operationMode;
            // A change is forwarded to algorithmEditor, so a mode change before Initialize has
            // supplied an editor throws NullReferenceException.
            set 
            { 
                if (operationMode != value)
                {
                    operationMode = value;
                    algorithmEditor.OperationMode = value;
                    NotifyPropertyChanged(); 
                }
            }
        }

        /// <summary>
        /// Both lists come from the project model and throw NullReferenceException until Initialize
        /// has set it.
        /// </summary>
        public List<Project.DeviceAnalogInputSignal> DeviceAnalogInputSignals => project.DeviceAnalogInputSignals;
        public List<Project.DeviceBinaryInputSignal> DeviceBinaryInputSignals => project.DeviceBinaryInputSignals;

        /// <summary>
        /// Each instance builds its own twelve toolboxes. The Device setter refreshes every one of
        /// them for the current device.
        /// </summary>
        public ObservableCollection<ToolBoxViewModel> ToolBoxViewModels { get; } =
            new ObservableCollection<ToolBoxViewModel>
            {
                new SourceSinkSignalToolBoxViewModel(),
                new LogicElementToolBoxViewModel(),
                new AlgebraicElementToolBoxViewModel(),
                new ComparisonToolBoxViewModel(),
                new FlipflopToolBoxViewModel(),
                new PulseShaperToolBoxViewModel(),
                new DelaysToolBoxViewModel(),
                new GeneratorToolBoxViewModel(),
                new SwitchToolBoxViewModel(),
                new CounterToolBoxViewModel(),
                new ClockToolBoxViewModel(),
                new MiscellaneousToolBoxViewModel()
            };

        /// <summary>
        /// Mutex ownership is per thread, so each WaitOne below is released in a finally on the
        /// same thread.
        /// </summary>
        readonly System.Threading.Mutex mutex = new System.Threading.Mutex();
        /// <summary>
        /// Sized to one bytecode hash. UpdateAlgorithmState compares it with the first bytes of the
        /// device's state data.
        /// </summary>
        readonly byte[] latestBytecodeHash = new byte[Bytecode.SizeOfBytecodeHash];

        public ProjectViewModel()
        {
            // Creates a device with no project; Initialize replaces it.
            Device = new DeviceViewModel(this);
        }

        ~ProjectViewModel()
        {
            mutex.Dispose();
        }

        /// <summary>
        /// Fields are set before SignalListViewModel and the new device are built, and the
        /// algorithm editor must be in place before OperationMode is assigned. The hash is taken
        /// from the loaded bytecode, so device state can be matched without recompiling. A project
        /// without bytecode gets the empty-bytecode hash instead.
        /// </summary>
        public void Initialize(Project project, AlgorithmEditor algorithmEditor)
        {
            mutex.WaitOne();
            try
            {
                this.project = project;
                this.algorithmEditor = algorithmEditor;

                SignalListViewModel.Initialize(project);
                // The oscillograph's channels belong to the probes of the project being opened.
                Oscillograph = new Oscillograph();
                Device = new DeviceViewModel(this, project);
                // A new device starts in Editing; the mode the host sees follows it.
                OperationMode = Device.OperationMode;

                if (project.Bytecode != null)
                {
                    Bytecode.CopyBytecodeHash(project.Bytecode, Bytecode.OffsetOfBytecodeHash, latestBytecodeHash, 0);
                    Log.Logger.Debug($"Initialize(): Bytecode:\n{Utils.DumpBytes(this.project.Bytecode)}");
                }
                else
                {
                    Bytecode.CopyBytecodeHash(Bytecode.EmptyBytecodeHash, 0, latestBytecodeHash, 0);
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
            // Logging happens after the mutex is released; it reads only the project and device
            // names and limits.
            Log.Logger.Info($"Проект \"{project.ProjectName}\", " +
                $"устройство {Device.Name}, тип {Device.Type}");
            Log.Logger.Info($"MaxTotalNumberOfFunctionalElements={Device.MaxTotalNumberOfFunctionalElements}, " +
                $"MaxNumberOfOutputSignals={Device.MaxNumberOfOutputSignals}, MaxAFSWSize={DeviceViewModel.MaxAFSWSize}, " +
                $"MaxNumberOfFunctionalElementsPerDiagram={DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram}");
            Log.Logger.Debug($"Initialize(): latestBytecodeHash: {Utils.DumpBytes(latestBytecodeHash)}");
        }

        /// <summary>
        /// Returns the same Project object this instance holds, after updating it in place. With
        /// ignoreCompileErrors, an error list is passed to Compile; otherwise null is passed. Any
        /// failure in Compile or GetBytes is rethrown as a CompilerError that keeps only the
        /// message, and the finally block releases the mutex.
        /// </summary>
        public Project PrepareProjectForSaving(bool ignoreCompileErrors = false)
        {
            mutex.WaitOne();
            var projectForSaving = project;
            try
            {
                var errors = ignoreCompileErrors ? new List<DiagramViewModel.Exception>() : null;
                var compiler = new DiagramCompiler(Device);

                // The IsUsed flags are reset on every save attempt, including one whose compile
                // then fails.
                DeviceAnalogInputSignals.ForEach(signal => signal.IsUsed = false);

                DeviceBinaryInputSignals.ForEach(signal => signal.IsUsed = false);

                try
                {
                    var bytecode = compiler.Compile(errors);
                    // The hash is copied only after the bytes are stored, so a failure in GetBytes
                    // leaves the previous hash in place.
                    project.Bytecode = bytecode.GetBytes();
                    bytecode.CopyBytecodeHashTo(latestBytecodeHash);
                }
                catch (Exception ex)
                {
                    throw new AlgorithmEditor.CompilerError(ex.Message);
                }

                project.Diagram = Device.XmlDataToBytes();

                // Both output signal lists are rebuilt from scratch on each save. An Attributes
                // that is not a SinkSignal gives null, and reading FullName then throws.
                project.AlgorithmAnalogOutputSignals = new List<Project.AlgorithmAnalogOutputSignal>();
                foreach (var output in Device.AnalogSinkSignals)
                {
                    var signal = output.Attributes as SinkSignal;
                    var outputSignal = new Project.AlgorithmAnalogOutputSignal
                    {
                        Name = signal.FullName,
                        ID = signal.SignalIDForConfig,
                    };
                    project.AlgorithmAnalogOutputSignals.Add(outputSignal);
                }

                project.AlgorithmBinaryOutputSignals = new List<Project.AlgorithmBinaryOutputSignal>();
                foreach (var output in Device.BinarySinkSignals)
                {
                    var signal = output.Attributes as SinkSignal;
                    var outputSignal = new Project.AlgorithmBinaryOutputSignal
                    {
                        Name = signal.FullName,
                        ID = signal.SignalIDForConfig,
                    };
                    project.AlgorithmBinaryOutputSignals.Add(outputSignal);
                }

                Log.Logger.Debug($"PrepareProjectForSaving(): Diagram:\n{Device.ToXElement()}");
                Log.Logger.Debug($"PrepareProjectForSaving(): Bytecode:\n{Utils.DumpBytes(project.Bytecode)}");
                Log.Logger.Debug($"PrepareProjectForSaving(): latestBytecodeHash: {Utils.DumpBytes(latestBytecodeHash)}");
            }
            finally
            {
                mutex.ReleaseMutex();
            }

            return projectForSaving;
        }

        /// <summary>
        /// The device stays in Editing while there are unsaved changes or no bytecode, and
        /// Execution is chosen otherwise. In Execution, state data whose hash prefix does not match
        /// latestBytecodeHash is ignored. Otherwise the layout after the hash is: UInt16 count then
        /// 1-byte booleans, UInt16 count then 4-byte ints, UInt16 count then 4-byte floats, then an
        /// Int32 element count and each element's record. With hash size H, 2 booleans, 1 int and 0
        /// floats, the int is at H+6, the element count at H+12, and the first element's function
        /// byte at H+16.
        /// </summary>
        public void UpdateAlgorithmState(AlgorithmState state)
        {
            mutex.WaitOne();
            try
            {
                // || binds tighter than ?:, so the whole OR is the condition.
                Device.OperationMode = HasUnsavedChanges || (project.Bytecode == null || project.Bytecode.Length == 0) ? 
                    TypeOfOperationMode.Editing : TypeOfOperationMode.Execution;

                Log.Logger.Debug($"ProjectViewModel.UpdateAlgorithmState(): OperationMode={Device.OperationMode}");
                Log.Logger.Debug($"ProjectViewModel.UpdateAlgorithmState(): latestBytecodeHash: " +
                    $"{Utils.DumpBytes(latestBytecodeHash)}");

                if (Device.OperationMode == TypeOfOperationMode.Execution)
                {
                    int offset = 0;

                    Log.Logger.Debug("ProjectViewModel.UpdateAlgorithmState(): received bytecode hash: " +
                        $"{Utils.DumpBytes(state.BytecodeData, "{0:X2}", offset, 20)}");

                    // A mismatch, for example from the device still running older bytecode,
                    // updates nothing; only the mode set above changes.
                    if (Bytecode.CompareBytecodeHashes(state.BytecodeData, offset, latestBytecodeHash, 0) == 0)
                    {
                        Log.Logger.Debug("ProjectViewModel.UpdateAlgorithmState(): state {");
                        Log.Logger.Debug(string.Format("Timestamp: {0}", state.Timestamp));
                        var s = Utils.DumpBytes(state.BytecodeData);
                        Log.Logger.Debug("BytecodeData {");
                        Log.Logger.Debug(s ?? "");
                        Log.Logger.Debug("} BytecodeData");
                        Log.Logger.Debug("} state");

                        offset += Bytecode.SizeOfBytecodeHash;

                        // BitConverter reads in the machine's byte order. Reading past the end
                        // throws, and the catch below logs and rethrows it.
                        int n = BitConverter.ToUInt16(state.BytecodeData, offset);
                        Log.Logger.Debug($"offset={offset}; {n} boolean variables");
                        offset += 2;
                        for (int i = 0; i < n; i++)
                        {
                            var val = BitConverter.ToBoolean(state.BytecodeData, offset);
                            Log.Logger.Debug($"offset={offset}; boolean vаriable [{i}] = {val}");
                            offset += 1;
                            ((Variable)Device.GetBooleanVariable(i).Attributes).Value = val.ToString();
                        }
                        n = BitConverter.ToUInt16(state.BytecodeData, offset);
                        Log.Logger.Debug($"offset={offset}; {n} integer variables");
                        offset += 2;
                        for (int i = 0; i < n; i++)
                        {
                            var val = BitConverter.ToInt32(state.BytecodeData, offset);
                            Log.Logger.Debug($"offset={offset}; integer vаriable [{i}] = {val}");
                            offset += 4;
                            ((Variable)Device.GetIntegerVariable(i).Attributes).Value = val.ToString();
                        }
                        n = BitConverter.ToUInt16(state.BytecodeData, offset);
                        Log.Logger.Debug($"offset={offset}; {n} float variables");
                        offset += 2;
                        for (int i = 0; i < n; i++)
                        {
                            var val = BitConverter.ToSingle(state.BytecodeData, offset);
                            Log.Logger.Debug($"offset={offset}; real vаriable [{i}] = {val}");
                            offset += 4;
                            ((Variable)Device.GetRealVariable(i).Attributes).Value = val.ToString();
                        }
                        // The element count is 4 bytes wide, unlike the three 2-byte variable
                        // counts.
                        n = BitConverter.ToInt32(state.BytecodeData, offset);
                        Log.Logger.Debug($"offset={offset}; {n} functional elements");
                        offset += 4;
                        for (int i = 0; i < n; i++)
                        {
                            var fe = Device.GetFunctionalElement(i);
                            Log.Logger.Debug($"offset={offset}; fe function={(offset < state.BytecodeData.Length ? state.BytecodeData[offset] : 0)}; " +
                                $"functional element [{i}] - {((FunctionalElement)fe.Attributes).FunctionID}");
                            // offset + 1 skips the function byte. Each element returns the start
                            // of the next record, so every element must consume exactly its own
                            // record or every later element will be read out of place.
                            offset = fe.SetOutputStates(state.BytecodeData, offset + 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex.ToString());
                // Rethrows the same exception object after logging; the finally block still
                // releases the mutex.
                throw ex;
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Executes the current bytecode in a simulation mode
        /// </summary>
        public void ExecuteBytecode()
        {
            // Runs without the mutex. Cycles come from integer division, so 1000 ms at 30 ms per
            // cycle gives 33 cycles and drops the remainder; a zero cycle duration throws
            // DivideByZeroException before the mode changes. The initial variable values are
            // loaded from the compiled bytecode, then each cycle runs every element in order and
            // records one oscillograph sample.
            TypeOfOperationMode prevOperationMode = Device.OperationMode;
            try
            {
                var offset = 0;
                Bytecode bytecode = null;

                var numberOfCycles = Device.Simulator.SimulationDurationMs / Device.Simulator.CycleDurationMs;

                try
                {
                    // Unlike saving, errors are always collected here, and the first one is
                    // thrown.
                    var errors = new List<DiagramViewModel.Exception>();
                    var compiler = new DiagramCompiler(Device);
                    bytecode = compiler.Compile(errors);
                    // With errors the bytecode is empty: there is nothing to simulate.
                    if (errors.Count > 0) throw errors[0];
                }
                catch (Exception ex)
                {
                    throw new AlgorithmEditor.CompilerError(ex.Message);
                }

                // The previous mode is restored when the run completes or fails.
                Device.OperationMode = TypeOfOperationMode.Simulation;

                Log.Logger.Debug($"ProjectViewModel.ExecuteBytecode(): OperationMode={Device.OperationMode}");

                Log.Logger.Debug($"Bytecode {{");
                Log.Logger.Debug($"{bytecode}");
                Log.Logger.Debug($"}} Bytecode");

                // Пропускаем хэш
                offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;

                // The Bytecode readers advance offset through ref, so no manual increments are
                // needed, unlike the BitConverter reads in UpdateAlgorithmState.
                int number = bytecode.ToUInt16(ref offset);
                Log.Logger.Debug($"offset={offset}; {number} boolean variables");
                for (int i = 0; i < number; i++)
                {
                    var val = bytecode.ToBoolean(ref offset);
                    Log.Logger.Debug($"offset={offset}; boolean vаriable [{i}] = {val}");

                    ((Variable)Device.GetBooleanVariable(i).Attributes).Value = val.ToString();
                }
                number = bytecode.ToUInt16(ref offset);
                Log.Logger.Debug($"offset={offset}; {number} integer variables");
                for (int i = 0; i < number; i++)
                {
                    var val = bytecode.ToInt32(ref offset);
                    Log.Logger.Debug($"offset={offset}; integer vаriable [{i}] = {val}");

                    ((Variable)Device.GetIntegerVariable(i).Attributes).Value = val.ToString();
                }
                number = bytecode.ToUInt16(ref offset);
                Log.Logger.Debug($"offset={offset}; {number} float variables");
                for (int i = 0; i < number; i++)
                {
                    var val = bytecode.ToFloat(ref offset);
                    Log.Logger.Debug($"offset={offset}; real vаriable [{i}] = {val}");

                    ((Variable)Device.GetRealVariable(i).Attributes).Value = val.ToString();
                }
                // offset now points at the first element's record and stays fixed for all cycles.
                number = bytecode.ToInt32(ref offset);
                Log.Logger.Debug($"offset={offset}; {number} functional elements");

                Oscillograph.Start();

                for (; numberOfCycles > 0; numberOfCycles--)
                {
                    // Every cycle restarts at the first record; each Execute returns the offset of
                    // the next element's record.
                    var feoffset = offset;
                    Log.Logger.Debug($"Simulation: numberOfCycles={numberOfCycles}");
                    for (int i = 0; i < number; i++)
                    {
                        var fe = Device.GetFunctionalElement(i);
                        Log.Logger.Debug($"offset={feoffset}; fe function={(feoffset < bytecode.Size ? bytecode.GetFunctionID(feoffset) : Bytecode.FunctionID.None)}; " +
                            $"functional element [{i}] - {((FunctionalElement)fe.Attributes).FunctionID}");
                        feoffset = fe.Execute(bytecode, feoffset, Device.Simulator.CycleDurationMs);
                    }

                    // One sample is taken per cycle, after all elements have run.
                    Oscillograph.CollectData(bytecode);
                }

                // 1000.0 / CycleDurationMs is the number of cycles per second; 20 ms gives 50.0.
                Oscillograph.Stop(1000.0 / Device.Simulator.CycleDurationMs);
                Oscillograph.Save(Device.Simulator.OscillogramFilename);

                Device.OperationMode = prevOperationMode;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex.ToString());
                // A compile failure occurs before the mode switch, so in that case this restore
                // changes nothing.
                Device.OperationMode = prevOperationMode;
                throw ex;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, and ?. skips the call when there
        /// are no subscribers.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
