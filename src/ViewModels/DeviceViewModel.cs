/*
 * Holds one device of a project: its diagrams, resource limits and name-derived type, and converts
 * it to and from a binary blob that wraps its XML. The loading constructor unpacks the blob with
 * BytesToXElement, builds a DiagramViewModel per Diagram element, then links internal signals,
 * checks signals, binds variable values and recomputes usage. Import repeats those last steps on
 * an existing device. XmlDataToBytes writes the same header, CRC and XML layout that
 * BytesToXElement reads. The LINQ properties over Items re-scan every diagram each time they are
 * enumerated, and the limit and counter properties raise PropertyChanged so views can track free
 * capacity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO.Hashing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using Tumbleweed.Models;
using static Tumbleweed.Models.AlgorithmEditor;

namespace Tumbleweed.ViewModels
{
    internal class DeviceViewModel : INotifyPropertyChanged
    {
        public const string XMLElementName = "Device";
        /// <summary>
        /// Attribute on the Device element that stores Culture as an IETF tag; ToXElement writes it
        /// and only the loading constructor reads it back.
        /// </summary>
        public const string XMLLanguageAttributeName = "Language";
        /// <summary>
        /// First UInt32 of the binary blob; BytesToXElement rejects any other value, and
        /// XmlDataToBytes writes this one.
        /// </summary>
        private const uint StructureVersion = 1;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id { get; set; }

        public DateTime Timestamp { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    // Reparses before notifying, so Type, Subtype and Version already match the
                    // new name when listeners run. ParseDeviceName splits the string, which is why
                    // the loading constructor passes an empty string in place of a null
                    // DeviceName.
                    ParseDeviceName(_name);
                    NotifyPropertyChanged();
                }
            }
        }

        public ProjectViewModel Project { get; private set; }

        /// <summary>
        /// Type, Subtype and Version are set only by ParseDeviceName and raise no change
        /// notification of their own.
        /// </summary>
        public DeviceType Type { get; private set; }

        public DeviceSubtype Subtype { get; private set; }

        public SoftwareVersion Version { get; private set; }

        public class SoftwareVersion
        {
            public int Major;
            public int Minor;

            /// <summary>
            /// Minor is read as hundredths: Major 3 with Minor 7 gives 3.07, and Minor 15 gives
            /// 3.15, so name suffixes "3.7" and "3.07" both end up as 3.07.
            /// </summary>
            public double Value => Major + ((double)Minor) / 100;
        }

        private uint maxNumberOfDiagrams = 32;
        public uint MaxNumberOfDiagrams
        {
            get => maxNumberOfDiagrams;
            set
            {
                if (maxNumberOfDiagrams != value)
                {
                    maxNumberOfDiagrams = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Static, so the loading constructor's assignment from a project replaces the value for
        /// every DeviceViewModel, not just the one being built.
        /// </summary>
        public static uint MaxNumberOfFunctionalElementsPerDiagram = 200;

        /// <summary>
        /// Also static and also replaced by the loading constructor, there as the sum of the
        /// project's diagram size and bytecode size. Example: 40000 and 20000 give 60000.
        /// </summary>
        public static uint MaxAFSWSize = 60000;

        /// <summary>
        /// Budget for functional elements over all diagrams; internal sink and source signals don't
        /// count against it (see GetCountOfReallyFunctionalElements).
        /// </summary>
        private uint maxTotalNumberOfFunctionalElements = 120;
        public uint MaxTotalNumberOfFunctionalElements
        {
            get => maxTotalNumberOfFunctionalElements;
            set
            {
                if (maxTotalNumberOfFunctionalElements != value)
                {
                    maxTotalNumberOfFunctionalElements = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Combined limit for binary and analog sinks together; the loading constructor sets it to
        /// the sum of the project's two output limits.
        /// </summary>
        private uint maxNumberOfOutputSignals = 64;
        public uint MaxNumberOfOutputSignals
        {
            get => maxNumberOfOutputSignals;
            set
            {
                if (maxNumberOfOutputSignals != value)
                {
                    maxNumberOfOutputSignals = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Free capacity shown to views; UpdateUsageStatistics recomputes it as the limit minus the
        /// current count.
        /// </summary>
        private uint numberOfAvailableFunctionalElements;
        public uint NumberOfAvailableFunctionalElements
        {
            get => numberOfAvailableFunctionalElements;
            set
            {
                if (numberOfAvailableFunctionalElements != value)
                {
                    numberOfAvailableFunctionalElements = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private uint numberOfAvailableOutputSignals;
        public uint NumberOfAvailableOutputSignals
        {
            get => numberOfAvailableOutputSignals;
            set
            {
                if (numberOfAvailableOutputSignals != value)
                {
                    numberOfAvailableOutputSignals = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private TypeOfOperationMode operationMode;
        public TypeOfOperationMode OperationMode
        {
            get => operationMode;
            set
            {
                if (operationMode != value)
                {
                    operationMode = value;
                    // The mode is pushed into the project too, so Project must be set before this
                    // setter runs with a new value. HasUnsavedChanges relies on this when it
                    // forces Editing.
                    this.Project.OperationMode = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Used when the stored XML has no Language attribute; ToXElement saves its IETF tag, so
        /// the choice survives a save and reload.
        /// </summary>
        private CultureInfo culture = new CultureInfo("ru-RU");

        public CultureInfo Culture
        {
            get => culture;
            set
            {
                if (culture != value)
                {
                    culture = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double BytecodeTimeFactor => 0.000001;


        private bool hasUnsavedChanges;
        /// <summary>
        /// Setting true also marks the project and forces Editing mode. Setting false clears every
        /// diagram's flag but leaves the project's flag as it is. Project must be set before this
        /// is assigned true.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get => hasUnsavedChanges;
            set
            {
                if (hasUnsavedChanges != value)
                {
                    if (value == true)
                    {
                        Project.HasUnsavedChanges = true;
                        OperationMode = TypeOfOperationMode.Editing;
                    }
                    else
                    {
                        foreach (DiagramViewModel diagram in DiagramCollection)
                        {
                            diagram.HasUnsavedChanges = false;
                        }
                    }

                    // The field changes only after the cascade above, so handlers on the project
                    // or the diagrams still see the device's old value.
                    hasUnsavedChanges = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set only by CheckAllSignals in this class, from the combined result of every diagram's
        /// check.
        /// </summary>
        private bool hasInvalidSignals;
        public bool HasInvalidSignals
        {
            get => hasInvalidSignals;
            set
            {
                if (hasInvalidSignals != value)
                {
                    hasInvalidSignals = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Oscillograph Oscillograph { get; private set; } = new Oscillograph();
        public Simulator Simulator { get; private set; } = new Simulator();

        /// <summary>
        /// Order defines diagram numbering. AddDiagram numbers by Count + 1, RemoveDiagram shifts
        /// later numbers down, and Import matches XML Diagram elements to entries by position.
        /// </summary>
        public ObservableCollection<DiagramViewModel> DiagramCollection { get; }

        private DiagramViewModel selectedDiagram;
        public DiagramViewModel SelectedDiagram
        {
            get => selectedDiagram;
            set
            {
                if (selectedDiagram != value)
                {
                    selectedDiagram = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Defaults to 1 ms; readonly, so only the loading constructor can replace it with the
        /// project's cycle.
        /// </summary>
        public readonly uint DeviceCycleMs = 1;

        /// <summary>
        /// Deferred query: every enumeration walks all diagrams' Items again, and each filtered
        /// property below builds on it. A method that enumerates one of them several times repeats
        /// the full scan each time.
        /// </summary>
        public IEnumerable<DiagramItemViewModelBase> Items =>
             from diagram in DiagramCollection
             from item in diagram.Items
             select item;

        public IEnumerable<DiagramConnectionViewModel> Connections =>
            from item in Items
            where item is DiagramConnectionViewModel
            select item as DiagramConnectionViewModel;

        public IEnumerable<DiagramFunctionalElementViewModel> FunctionalElements =>
            from item in Items
            where item is DiagramFunctionalElementViewModel
            select item as DiagramFunctionalElementViewModel;

        public IEnumerable<DiagramSignalViewModel> Signals =>
            from item in Items
            where item is DiagramSignalViewModel
            select item as DiagramSignalViewModel;

        public IEnumerable<DiagramBinarySinkSignalViewModel> BinarySinkSignals =>
            from item in Items
            where item is DiagramBinarySinkSignalViewModel
            select item as DiagramBinarySinkSignalViewModel;
        public IEnumerable<DiagramBinarySourceSignalViewModel> BinarySourceSignals =>
            from item in Items
            where item is DiagramBinarySourceSignalViewModel
            select item as DiagramBinarySourceSignalViewModel;

        public IEnumerable<DiagramAnalogSinkSignalViewModel> AnalogSinkSignals =>
            from item in Items
            where item is DiagramAnalogSinkSignalViewModel
            select item as DiagramAnalogSinkSignalViewModel;
        public IEnumerable<DiagramAnalogSourceSignalViewModel> AnalogSourceSignals =>
            from item in Items
            where item is DiagramAnalogSourceSignalViewModel
            select item as DiagramAnalogSourceSignalViewModel;

        public IEnumerable<DiagramInternalSinkSignalViewModel> InternalSinkSignals =>
            from item in Items
            where item is DiagramInternalSinkSignalViewModel
            select item as DiagramInternalSinkSignalViewModel;

        public IEnumerable<DiagramInternalSourceSignalViewModel> InternalSourceSignals =>
            from item in Items
            where item is DiagramInternalSourceSignalViewModel
            select item as DiagramInternalSourceSignalViewModel;

        public IEnumerable<DiagramBooleanVariableViewModel> BooleanVariables =>
            from item in Items
            where item is DiagramBooleanVariableViewModel
            select item as DiagramBooleanVariableViewModel;

        public IEnumerable<DiagramIntegerVariableViewModel> IntegerVariables =>
            from item in Items
            where item is DiagramIntegerVariableViewModel
            select item as DiagramIntegerVariableViewModel;

        public IEnumerable<DiagramRealVariableViewModel> RealVariables =>
            from item in Items
            where item is DiagramRealVariableViewModel
            select item as DiagramRealVariableViewModel;

        public IEnumerable<DiagramVariableViewModel> Variables =>
            from item in Items
            where item is DiagramVariableViewModel
            select item as DiagramVariableViewModel;

        public IEnumerable<DiagramVariableValueViewModel> VariableValues =>
            from item in Items
            where item is DiagramVariableValueViewModel
            select item as DiagramVariableValueViewModel;

        public IEnumerable<DiagramBooleanVariableValueViewModel> BooleanVariableValues =>
            from item in Items
            where item is DiagramBooleanVariableValueViewModel
            select item as DiagramBooleanVariableValueViewModel;

        public IEnumerable<DiagramIntegerVariableValueViewModel> IntegerVariableValues =>
            from item in Items
            where item is DiagramIntegerVariableValueViewModel
            select item as DiagramIntegerVariableValueViewModel;

        public IEnumerable<DiagramRealVariableValueViewModel> RealVariableValues =>
            from item in Items
            where item is DiagramRealVariableValueViewModel
            select item as DiagramRealVariableValueViewModel;

        public DiagramBooleanVariableViewModel GetBooleanVariable(int indexOfVariableForBytecode)
        {
            // Returns the first boolean variable whose bytecode index matches, or null when none
            // does; if an index repeats, the one in the earlier diagram wins.
            return BooleanVariables
                .FirstOrDefault(vm => ((Variable)vm.Attributes).IndexOfVariableForBytecode == indexOfVariableForBytecode);
        }
        public DiagramIntegerVariableViewModel GetIntegerVariable(int indexOfVariableForBytecode)
        {
            // Same lookup as GetBooleanVariable, over integer variables.
            return IntegerVariables
                .FirstOrDefault(vm => ((Variable)vm.Attributes).IndexOfVariableForBytecode == indexOfVariableForBytecode);
        }

        public DiagramRealVariableViewModel GetRealVariable(int indexOfVariableForBytecode)
        {
            // Same lookup, over real variables.
            return RealVariables
                .FirstOrDefault(vm => ((Variable)vm.Attributes).IndexOfVariableForBytecode == indexOfVariableForBytecode);
        }

        public int GetVariableCount(string name)
        {
            // Counts variables with exactly this name (ordinal, case-sensitive string equality)
            // across all diagrams. A result of 0 means the name is free; above 1 means it is
            // shared.
            return Variables.Count(vm => ((Variable)vm.Attributes).Name == name);
        }

        /// <summary>
        /// First functional element with the given bytecode index, or null.
        /// </summary>
        public DiagramFunctionalElementViewModel GetFunctionalElement(int indexForBytecode) =>
            FunctionalElements.FirstOrDefault(vm => ((FunctionalElement)vm.Attributes).IndexForBytecode == indexForBytecode);

        public DeviceViewModel(ProjectViewModel projectVM)
        {
            // Creates a fresh device with a new Id, the default name literal and one empty
            // diagram. The counters start at the limits, and UpdateUsageStatistics then subtracts
            // whatever that diagram already holds.
            this.Id = Guid.NewGuid();
            Name = "Новое устройство";
            this.Project = projectVM;

            var newDiagram = new DiagramViewModel(this);
            this.DiagramCollection = new ObservableCollection<DiagramViewModel>() { newDiagram };

            NumberOfAvailableOutputSignals = MaxNumberOfOutputSignals;
            NumberOfAvailableFunctionalElements = MaxTotalNumberOfFunctionalElements;

            UpdateUsageStatistics();
        }

        public DeviceViewModel(ProjectViewModel projectVM, Project project)
        {
            // Devices loaded from a project get Guid.Empty rather than a new Guid. Exceptions
            // thrown by BytesToXElement below are not caught here and leave the constructor.
            this.Id = Guid.Empty;
            Name = project.DeviceName ?? string.Empty;
            this.Project = projectVM;

            this.DiagramCollection = new ObservableCollection<DiagramViewModel>();

            this.MaxNumberOfOutputSignals =
                project.MaxNumberOfAnalogOutputSignals + project.MaxNumberOfBinaryOutputSignals;
            this.MaxTotalNumberOfFunctionalElements = project.MaxTotalNumberOfFunctionalElements;
            DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram = project.MaxNumberOfFunctionalElementsPerSheet;
            DeviceViewModel.MaxAFSWSize = project.MaxDiagramSize + project.MaxBytecodeSize;

            // Start at full capacity; UpdateUsageStatistics at the end subtracts what the loaded
            // diagrams use.
            this.NumberOfAvailableOutputSignals = MaxNumberOfOutputSignals;
            this.NumberOfAvailableFunctionalElements = MaxTotalNumberOfFunctionalElements;

            // Allowed only because this is a constructor and DeviceCycleMs is readonly.
            this.DeviceCycleMs = project.DeviceCycleMs;

            this.DiagramCollection.Clear();

            var deviceXElement = BytesToXElement(project.Diagram);

            // No usable data: a default diagram is serialised into a Device element so the same
            // parsing loop below creates it.
            if (deviceXElement == null)
            {
                var newDiagram = new DiagramViewModel(this);
                deviceXElement = new XElement(XMLElementName, newDiagram.ToXElement());
            }

            var languageAttribute = deviceXElement.Attribute(XMLLanguageAttributeName);
            if (languageAttribute != null)
            {
                Culture = new CultureInfo(languageAttribute.Value);
            }

            // Only direct Diagram children are read, in document order, which fixes their order in
            // DiagramCollection.
            var diagramList = deviceXElement.Elements("Diagram");
            foreach (var element in diagramList)
            {
                var diagram = new DiagramViewModel(this, element);
                this.DiagramCollection.Add(diagram);
            }
            // Runs after every diagram exists, because these lookups search all diagrams. Import
            // ends with the same three calls in the same order.
            InitializeLinksBetweenInternalSignals();
            CheckAllSignals();
            InitializeVariableValues();

            UpdateUsageStatistics();

            Log.Logger.Debug($"DeviceViewModel():\n{deviceXElement.ToString()}");
        }

        /// <summary>
        /// Reads the layout XmlDataToBytes writes. Offsets 0-3 hold the version, 4-11 the Unix
        /// time, 12-15 the CRC of bytes 0-11, 16-19 the data CRC, 20-23 the XML length, and the
        /// UTF-8 XML starts at 24. Null or empty input returns null without reading, and the caller
        /// then builds a default diagram.
        /// </summary>
        private XElement BytesToXElement(byte[] diagramData)
        {
            XElement deviceXElement = null;

            if (diagramData != null && diagramData.Length > 0)
            {
                try
                {
                    var crc32 = new Crc32();

                    var index = 0;
                    var structureVersion = BitConverter.ToUInt32(diagramData, index);
                    index += sizeof(UInt32);
                    if (structureVersion != StructureVersion)
                    {
                        throw new UnsupportedVersionOfDiagramStructure();
                    }

                    // The time is converted and stored in Timestamp before the heading CRC below
                    // is compared.
                    Int64 unixTime = BitConverter.ToInt64(diagramData, index);
                    index += sizeof(Int64);
                    Timestamp = Utils.UnixTimeToDateTime(unixTime);

                    crc32.Append(new ReadOnlySpan<byte>(diagramData, 0, index));
                    UInt32 headingCRC32 = BitConverter.ToUInt32(diagramData, index);
                    index += sizeof(UInt32);
                    if (headingCRC32 != crc32.GetCurrentHashAsUInt32())
                    {
                        throw new CRCMismatchForDiagramHeading();
                    }

                    // Reset so the data CRC doesn't include the heading bytes.
                    crc32.Reset();

                    // The data CRC covers the length field at 20-23 as well as the XML after it,
                    // in the order XmlDataToBytes feeds them.
                    UInt32 dataCRC32 = BitConverter.ToUInt32(diagramData, index);
                    index += sizeof(UInt32);

                    crc32.Append(new ReadOnlySpan<byte>(diagramData, index, sizeof(Int32)));
                    var dataLength = BitConverter.ToInt32(diagramData, index);
                    index += sizeof(Int32);

                    // A negative length, or one past the end of the array, makes the span
                    // constructor throw ArgumentOutOfRangeException, reported below as
                    // InvalidDiagramStructure. Example: a length of 100 needs an array of at least
                    // 124 bytes.
                    crc32.Append(new ReadOnlySpan<byte>(diagramData, index, dataLength));

                    if (dataCRC32 != crc32.GetCurrentHashAsUInt32())
                    {
                        throw new CRCMismatchForDiagramData();
                    }

                    // A zero length with a matching CRC yields null, the same as empty input.
                    if (dataLength > 0)
                    {
                        try
                        {
                            deviceXElement = XElement.Parse(Encoding.UTF8.GetString(diagramData, index, dataLength));
                        }
                        catch (System.Text.DecoderFallbackException)
                        {
                            throw new ErrorInUTF8Encoding();
                        }
                        catch (ArgumentException)
                        {
                            throw new ErrorInUTF8Encoding();
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // ArgumentOutOfRangeException derives from ArgumentException, so both catches
                    // give the same result. BitConverter throws ArgumentException when fewer bytes
                    // remain than the value needs, so a truncated blob ends here.
                    throw new InvalidDiagramStructure();
                }
                catch (ArgumentException)
                {
                    throw new InvalidDiagramStructure();
                }
            }
            return deviceXElement;
        }

        /// <summary>
        /// Builds the Device element that both XmlDataToBytes and the startup path of the loading
        /// constructor use: the Language attribute plus one Diagram element per diagram, in
        /// collection order.
        /// </summary>
        public XElement ToXElement()
        {
            XElement deviceXElement = new XElement(XMLElementName);
            deviceXElement.SetAttributeValue(XMLLanguageAttributeName, Culture.IetfLanguageTag);
            deviceXElement.Add(from diagram in DiagramCollection
                               select diagram.ToXElement());
            return deviceXElement;
        }

        public void Import(XElement deviceXElement)
        {
            var diagramList = deviceXElement.Elements("Diagram");
            Int32 diagramIndex = 0;
            foreach (var element in diagramList)
            {
                DiagramViewModel diagramVM;
                // Reuses the view model at the same position when there is one, so existing
                // objects are updated in place; extra elements get new diagrams appended.
                if (diagramIndex >= DiagramCollection.Count)
                {
                    diagramVM = new DiagramViewModel(this);
                    DiagramCollection.Add(diagramVM);
                }
                else
                {
                    diagramVM = DiagramCollection[diagramIndex];
                }
                diagramVM.Update(element);
                diagramIndex++;
            }

            // Drops surplus diagrams from the end. Example: three existing and two imported leaves
            // the first two updated and removes the third.
            while (DiagramCollection.Count > diagramIndex)
            {
                DiagramCollection.RemoveAt(diagramIndex);
            }

            // Import doesn't read the Language attribute or call UpdateUsageStatistics.
            InitializeLinksBetweenInternalSignals();
            CheckAllSignals();
            InitializeVariableValues();
        }

        /// <summary>
        /// Assigns the next free element index and the matching short and full names to a new
        /// binary or analog sink. When the combined output limit is already reached, it shows an
        /// error box, leaves the attributes unchanged and returns false.
        /// </summary>
        public bool InitializeSinkSignal(DiagramSinkSignalViewModel signal)
        {
            bool result = true;
            String shortNamePrefix;
            String fullNamePrefix;
            IEnumerable<DiagramSinkSignalViewModel> sinkSignals;
            // Anything that isn't a binary sink is treated as analog.
            if (signal is DiagramBinarySinkSignalViewModel)
            {
                sinkSignals = BinarySinkSignals;
                shortNamePrefix = "ДВых";
                fullNamePrefix = "Дискретный выход";
            }
            else
            {
                sinkSignals = AnalogSinkSignals;
                shortNamePrefix = "АВых";
                fullNamePrefix = "Аналоговый выход";
            }

            // The outputs of both kinds across all diagrams are compared with the combined output
            // limit; the sinks of the same kind (binary or analog) choose the index.
            var count = sinkSignals.Count();
            if (GetCountOfOutputSignals() < MaxNumberOfOutputSignals)
            {
                var attributes = (SinkSignal)signal.Attributes;
                // count can't exceed the total output count. Once the limit check has passed, the
                // else branch is reached only when there are no sinks of this kind, which gives
                // index 0.
                if (count > 0 && count < MaxNumberOfOutputSignals)
                {
                    var minIndex = sinkSignals.Min(s => ((SinkSignal)s.Attributes).ElementIndex);
                    var maxIndex = sinkSignals.Max(s => ((SinkSignal)s.Attributes).ElementIndex);
                    // Scans from the lowest used index to one past the highest and takes the first
                    // gap; gaps below the lowest are never filled. Example: indices 0, 1, 3 give
                    // 2, and indices 2, 3 give 4.
                    for (int i = minIndex; i <= maxIndex + 1; ++i)
                    {
                        if (sinkSignals.Where(s => ((SinkSignal)s.Attributes).ElementIndex == i).Any() == false)
                        {
                            attributes.ElementIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    attributes.ElementIndex = 0;
                }
                // Displayed numbers are one-based: index 2 gives the suffix 3 in both names.
                var number = attributes.ElementIndex + 1;

                attributes.ShortName = $"{shortNamePrefix} {number}";
                attributes.FullName = $"{fullNamePrefix} {number}";
            }
            else
            {
                MessageBox.Show($"Достигнуто максимальное количество выходов на схеме",
                                "Ошибка",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                result = false;

            }
            return result;
        }

        /// <summary>
        /// Сопоставляет внутренние сигналы друг с другом
        /// После выполнения метода, они становятся неразрывно связаны
        /// </summary>
        public void InitializeLinksBetweenInternalSignals()
        {
            // Sources whose AssociatedOutputId matches no sink are skipped. If several sinks
            // match, only the first in diagram and item order is linked.
            foreach (DiagramInternalSourceSignalViewModel input in InternalSourceSignals)
            {
                var output = InternalSinkSignals.FirstOrDefault(
                    sink =>
                    {
                        return sink.Id == ((InternalSourceSignal)input.Attributes).AssociatedOutputId;
                    });

                if (output != null)
                {
                    var source = (InternalSourceSignal)input.Attributes;
                    ((InternalSinkSignal)output.Attributes).AssociateWithInput(source);
                }
            }
        }

        public void InitializeVariableValues()
        {
            // Binds each value item to the variable whose Id equals its GuidOfReferencedVariable,
            // searching all diagrams; values with no matching variable are left unbound.
            foreach (var varValueVM in VariableValues)
            {
                var varVM = Variables.FirstOrDefault(item =>
                {
                    return item.Id == ((VariableValue)varValueVM.Attributes).GuidOfReferencedVariable;
                });

                if (varVM != null)
                {
                    ((Variable)varVM.Attributes).AssociateWithValue((VariableValue)varValueVM.Attributes);
                }
            }
        }

        public DiagramViewModel GetDiagram(Guid diagramId)
        {
            // Null when no diagram has this Id.
            return DiagramCollection.FirstOrDefault(d => d.Id == diagramId);
        }

        public void AddDiagram(DiagramViewModel diagram)
        {
            // Numbers are one-based and follow position, matching the renumbering in
            // RemoveDiagram.
            diagram.Number = DiagramCollection.Count + 1;
            if (String.IsNullOrEmpty(diagram.Name))
            {
                diagram.Name = diagram.DefaultName;
            }
            DiagramCollection.Add(diagram);
            // Through the setter this also marks the project and switches the device to Editing
            // mode.
            HasUnsavedChanges = true;
        }

        public void RemoveDiagram(DiagramViewModel diagram)
        {
            var index = DiagramCollection.IndexOf(diagram);

            // The diagram's own commands clear its items first, so its normal item-removal path
            // runs before the diagram leaves the collection.
            diagram.SelectAllItemsCommand.Execute(null);
            diagram.RemoveSelectedItemsCommand.Execute(null);

            DiagramCollection.Remove(diagram);

            // Example: with numbers 1 to 4, removing number 2 shifts the former 3 and 4 down to 2
            // and 3.
            if (index < DiagramCollection.Count)
            {
                for (int i = index; i < DiagramCollection.Count; i++)
                {
                    DiagramCollection[i].Number -= 1;
                }
            }

            HasUnsavedChanges = true;
        }

        public void CheckAllSignals()
        {
            bool invalidSignalsFound = false;
            // Every diagram is checked even after one fails, so each runs its own CheckSignals.
            foreach (var diagram in DiagramCollection)
            {
                if (false == diagram.CheckSignals())
                {
                    invalidSignalsFound = true;
                }
            }

            HasInvalidSignals = invalidSignalsFound;
        }
        /// <summary>
        /// Lists each diagram that holds a different binary source object with the same
        /// ElementIndex as currentSignal. The signal itself is skipped by reference, so its own
        /// diagram appears only if another source there shares the index. Each diagram is added
        /// once.
        /// </summary>
        public List<DiagramViewModel> GetListOfDiagramsUsingBinaryInput(BinarySourceSignal currentSignal)
        {
            List<DiagramViewModel> listOfUsingDiagrams = new List<DiagramViewModel>();
            foreach (var diagram in DiagramCollection)
            {
                var listOfBinaryInputs = diagram.DigitalSourceSignals;
                foreach (var signal in listOfBinaryInputs)
                {
                    var attributes = (BinarySourceSignal)signal.Attributes;
                    if (attributes != currentSignal &&
                        attributes.ElementIndex == currentSignal.ElementIndex &&
                        listOfUsingDiagrams.Contains(diagram) == false)
                    {
                        listOfUsingDiagrams.Add(diagram);
                    }
                }
            }
            return listOfUsingDiagrams;
        }



        public void UpdateUsageStatistics()
        {
            // Example: 10 functional elements, of which 2 are internal sinks and 1 an internal
            // source, count as 7; with a limit of 120 that leaves 113 available.
            NumberOfAvailableFunctionalElements = MaxTotalNumberOfFunctionalElements - GetCountOfReallyFunctionalElements();
            NumberOfAvailableOutputSignals = MaxNumberOfOutputSignals - GetCountOfOutputSignals();
        }

        /// <summary>
        /// Internal sink and source signals are subtracted from the functional element count so
        /// they don't use up the element budget.
        /// </summary>
        public uint GetCountOfReallyFunctionalElements()
        {
            return (uint)(FunctionalElements.Count() - InternalSinkSignals.Count() - InternalSourceSignals.Count());
        }

        /// <summary>
        /// Binary plus analog sinks over all diagrams: the figure compared with
        /// MaxNumberOfOutputSignals.
        /// </summary>
        public uint GetCountOfOutputSignals()
        {
            return (uint)(BinarySinkSignals.Count() + AnalogSinkSignals.Count());
        }

        /// <summary>
        /// Builds the blob BytesToXElement reads: version, Unix time, a heading CRC over those 12
        /// bytes, a data CRC over the length field and the XML, then the length and the UTF-8 XML.
        /// Timestamp is set to the current UTC time first, so each call changes it.
        /// </summary>
        public byte[] XmlDataToBytes()
        {
            List<byte> assignData = new List<byte>();
            try
            {
                Timestamp = DateTime.UtcNow;

                var crc32 = new Crc32();

                assignData.AddRange(BitConverter.GetBytes(StructureVersion));
                assignData.AddRange(BitConverter.GetBytes(Utils.DateTimeToUnixTime(Timestamp)));

                // The heading CRC covers only the version and time bytes added so far.
                crc32.Append(assignData.ToArray());
                assignData.AddRange(BitConverter.GetBytes(crc32.GetCurrentHashAsUInt32()));

                crc32.Reset();

                var xmlData = Encoding.UTF8.GetBytes(ToXElement().ToString());
                var xmlDataLength = BitConverter.GetBytes(xmlData.Length);
                // The length bytes enter the CRC before the XML, but go into the output after the
                // CRC, giving the layout BytesToXElement checks.
                crc32.Append(xmlDataLength);
                crc32.Append(xmlData);

                assignData.AddRange(BitConverter.GetBytes(crc32.GetCurrentHashAsUInt32()));

                assignData.AddRange(xmlDataLength);
                assignData.AddRange(xmlData);
            }
            catch (System.Text.DecoderFallbackException)
            {
                throw new ErrorInUTF8Encoding();
            }
            catch (ArgumentException)
            {
                throw new ErrorInUTF8Encoding();
            }

            return assignData.ToArray();
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public enum DeviceType
        {
            Unknown = 0,
            Altei = 1,
            LimePlus = 2,
            Altei01 = 3,
            Gara = 4,
            IrisDin = 5
        };

        public enum DeviceSubtype
        {
            Unknown = 0,
            UZT = 1,
            OZT = 2,
            BZP = 3,
            PLK = 4
        }

        /// <summary>
        /// Resets Type, Subtype and Version, then reads them from '-'-separated segments. The first
        /// segment, or the first two, picks Type; the second picks Subtype; and the last, when
        /// there are at least three, gives Version. Example: "A-B-3.7" matches no type or subtype
        /// and sets Major 3, Minor 7.
        /// </summary>
        void ParseDeviceName(String name)
        {
            Type = DeviceType.Unknown;
            Subtype = DeviceSubtype.Unknown;
            // The existing Version object is reused and mutated, so any holder of it sees the new
            // numbers.
            if (Version == null)
                Version = new SoftwareVersion();
            Version.Major = 0;
            Version.Minor = 0;

            // Split returns at least one segment for any non-null string, so the Length >= 1 guard
            // always passes.
            var splitedName = name.Split('-');
            if (splitedName.Length >= 1)
            {
                if (splitedName[0] == "АЛТЕЙ")
                {
                    Type = DeviceType.Altei;
                }
                else
                if (splitedName[0] == "LIME Plus" ||
                    (splitedName[0] == "Лайм" && splitedName.Length >= 2 && splitedName[1] == "Плюс"))
                {
                    Type = DeviceType.LimePlus;
                }
                else
                if (splitedName[0] == "Алтей01" ||
                    (splitedName[0] == "Алтей" && splitedName.Length >= 2 && splitedName[1] == "01"))
                {
                    Type = DeviceType.Altei01;
                }
            }
            if (splitedName.Length >= 2)
            {
                if (splitedName[1] == "БЗП")
                {
                    Subtype = DeviceSubtype.BZP;
                }
                else
                if (splitedName[1] == "ОЗТ")
                {
                    Subtype = DeviceSubtype.OZT;
                }
                else
                if (splitedName[1] == "УЗТ")
                {
                    Subtype = DeviceSubtype.UZT;
                }
                else
                if (splitedName[1] == "ПЛК")
                {
                    Subtype = DeviceSubtype.PLK;
                }
            }
            if (splitedName.Length >= 3)
            {
                var splitedVersion = splitedName[splitedName.Length - 1].Split('.');
                if (splitedVersion.Length >= 1)
                {
                    // TryParse writes 0 on failure, so a non-numeric part leaves that number at 0.
                    Int32.TryParse(splitedVersion[0], out Version.Major);
                }
                if (splitedVersion.Length >= 2)
                {
                    Int32.TryParse(splitedVersion[1], out Version.Minor);
                }
            }
            // The name is split on '_' only when no '-' pattern matched, and only its first
            // segment is compared.
            if (Type == DeviceType.Unknown)
            {
                splitedName = name.Split('_');
                if (splitedName.Length >= 1)
                {
                    if (splitedName[0] == "GARA")
                    {
                        Type = DeviceType.Gara;
                    }
                }
            }
        }

    }
}
