/*
 * Holds the items of one diagram canvas in an observable collection and carries out every edit on
 * them: adding within element limits, moving with grid snapping, z-ordering, aligning, connecting,
 * deleting, pasting from the clipboard, and XML load and save. Each edit is recorded as a
 * DiagramActionUnit of XML snapshots in a bounded history with a pointer. Undo and Redo replay
 * those snapshots through DoAdd, DoDelete and DoModification, then rerun the same follow-up steps
 * on connections, internal signals and the device. Items raise a property-changing event that
 * records a history step, so the handler is detached around programmatic changes. Paste runs in
 * two phases: PreparePastePreviewFromClipboard builds preview lists, then Paste gives them fresh
 * ids and commits them.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Controls;
using Tumbleweed.Dialogs;

namespace Tumbleweed.ViewModels
{
    // Represents the view-model of an editor document canvas.
    internal sealed class DiagramViewModel : DispatcherObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Every element, signal, connection and probe on the canvas. The typed properties further
        /// down filter this collection on each access, so they always reflect its current contents
        /// and order.
        /// </summary>
        public ObservableCollection<DiagramItemViewModelBase> Items { get; } = new ObservableCollection<DiagramItemViewModelBase>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Most setters here pass the property name explicitly. A call with no argument gets the
        /// caller's member name through CallerMemberName.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Serialization
        /// <summary>
        /// A new diagram gets a fresh Guid in its constructor. A loaded diagram keeps the Id
        /// attribute when present.
        /// </summary>
        public Guid Id { get; private set; }
        /// <summary>
        /// XML element and attribute names. IdAttributeName is also read from item snapshots in the
        /// undo history, so each item's XML must carry its id under this attribute for GetItem
        /// lookups in Undo, Redo, DoDelete and DoModification.
        /// </summary>
        public const string ElementName = "Diagram";
        public const string IdAttributeName = "Id";
        public const string NumberAttributeName = "Number";
        public const string NameAttributeName = "Name";
        public const string CreationTimeAttributeName = "CreationTime";
        public const string ModificationTimeAttributeName = "ModificationTime";
        public const string CompiledDataName = "CompiledData";

        private int number;
        /// <summary>
        /// Besides flagging unsaved changes, the setter writes the new number into the attributes
        /// of every internal sink signal, which are cast to InternalSinkSignal. FromXElement
        /// assigns the field directly and so skips both steps.
        /// </summary>
        public int Number
        {
            get { return number; } 
            set
            {
                if (number != value)
                {
                    HasUnsavedChanges = true;
                    number = value;
                    foreach (DiagramInternalSinkSignalViewModel signal in InternalSinkSignals)
                    {
                        ((InternalSinkSignal)signal.Attributes).NumberOfDiagram = number;
                    }
                    NotifyPropertyChanged(NumberAttributeName);
                }
            }
        }
        /// <summary>
        /// Static delegate over the private GetNumber at the end of the class, which returns the
        /// diagram's Number.
        /// </summary>
        public static Func<DiagramViewModel, int> GetNumberFunction = new Func<DiagramViewModel, int>(GetNumber);

        public DateTime CreationTime { get; private set; }
        public DateTime ModificationTime { get; private set; }
        /// <summary>
        /// A fixed prefix followed by the number; Number 3 gives the prefix and then 3.
        /// FromXElement and Update use it when the XML has no Name attribute.
        /// </summary>
        public string DefaultName => $"Схема {Number}";
        private string name;
        /// <summary>
        /// Any change, including one to null, flags unsaved changes. ToXElement leaves out the Name
        /// attribute when the name is null.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    HasUnsavedChanges = true;
                    name = value;
                    NotifyPropertyChanged(NameAttributeName);
                }
            }
        }
        #endregion

        #region Presentation
        /// <summary>
        /// Grid cell size used to floor paste points, to round alignment results and to size the
        /// overlap margins in CheckOverlayElements.
        /// </summary>
        public const double GridCellWidth = 25;
        public const double GridCellHeight = 25;

        /// <summary>
        /// VerticalStep is half a cell. MoveEntity snaps Top to multiples of 12.5 but Left to whole
        /// 25-wide cells.
        /// </summary>
        public const double HorizontalStep = 25;
        public const double VerticalStep = 12.5;

        /// <summary>
        /// Static routed commands with display text, shared by every diagram.
        /// BringForwardSelectedItems, BringToFrontSelectedItems, SendBackwardSelectedItems and
        /// SendToBackSelectedItems below carry out the four z-order moves.
        /// </summary>
        public static readonly RoutedUICommand Group = new RoutedUICommand("Сгруппировать", "Group", typeof(DiagramViewModel));
        public static readonly RoutedUICommand Ungroup = new RoutedUICommand("Разгруппировать", "Ungroup", typeof(DiagramViewModel));

        public static readonly RoutedUICommand BringForward = new RoutedUICommand("Вперёд", "BringForward", typeof(DiagramViewModel));
        public static readonly RoutedUICommand BringToFront = new RoutedUICommand("На передний план", "BringToFront", typeof(DiagramViewModel));
        
        public static readonly RoutedUICommand SendBackward = new RoutedUICommand("Назад", "SendBackward", typeof(DiagramViewModel));
        public static readonly RoutedUICommand SendToBack = new RoutedUICommand("На задний план", "SendToBack", typeof(DiagramViewModel));
        
        public static readonly RoutedUICommand AlignTop = new RoutedUICommand("Выровнять по верхнему краю", "AlignTop", typeof(DiagramViewModel));
        public static readonly RoutedUICommand AlignBottom = new RoutedUICommand("Выровнять по нижнему краю", "AlignBottom", typeof(DiagramViewModel));
        public static readonly RoutedUICommand AlignLeft = new RoutedUICommand("Выровнять по левому краю", "AlignLeft", typeof(DiagramViewModel));
        public static readonly RoutedUICommand AlignRight = new RoutedUICommand("Выровнять по правому краю", "AlignRight", typeof(DiagramViewModel));
        public static readonly RoutedUICommand CentreHorizontally = new RoutedUICommand("Центрировать по вертикали", "CentreVertically", typeof(DiagramViewModel));
        public static readonly RoutedUICommand CentreVertically = new RoutedUICommand("Центрировать по горизонтали", "CentreHorizontally", typeof(DiagramViewModel));
        public static readonly RoutedUICommand DistributeHorizontally = new RoutedUICommand("Распределить по горизонтали", "DistributeHorizontally", typeof(DiagramViewModel));
        public static readonly RoutedUICommand DistributeVertically = new RoutedUICommand("Распределить по вертикали", "DistributeVertically", typeof(DiagramViewModel));

        public static readonly RoutedUICommand SetLineDrawingMode = new RoutedUICommand("Режим рисования линии", "SetLineDrawingMode", typeof(DiagramViewModel));
        public static readonly RoutedUICommand SetRectangleDrawingMode = new RoutedUICommand("Режим рисования прямоугольника", "SetRectangleDrawingMode", typeof(DiagramViewModel));
        public static readonly RoutedUICommand SetTextBoxDrawingMode = new RoutedUICommand("Режим вставки текста", "SetTextBoxDrawingMode", typeof(DiagramViewModel));
        public static readonly RoutedUICommand SetSelectionMode = new RoutedUICommand("Режим выбора объекта", "SetSelectionMode", typeof(DiagramViewModel));

        public static readonly RoutedUICommand CheckDiagram = new RoutedUICommand("Компилировать схему", "CheckDiagram", typeof(DiagramViewModel));
        public static readonly RoutedUICommand Simulate = new RoutedUICommand("Моделировать работу схемы", "Simulate", typeof(DiagramViewModel));
        public static readonly RoutedUICommand RenameDiagram = new RoutedUICommand("Переименовать схему", "RenameDiagram", typeof(DiagramViewModel));
        public static readonly RoutedUICommand RemoveDiagram = new RoutedUICommand("Удалить схему", "RemoveDiagram", typeof(DiagramViewModel));
        public static readonly RoutedUICommand AttachOscillographProbe = new RoutedUICommand("Подключить осциллограф", "AttachOscillographProbe", typeof(DiagramViewModel));

        /// <summary>
        /// Routed commands without text. ItemDragCompleted executes NotifyOfElementDragCompletion
        /// with a null parameter and a null target.
        /// </summary>
        public static readonly RoutedCommand BringIntoViewFaultyDiagramItem = new RoutedCommand();
        public static readonly RoutedCommand ShowFloatingItemAttributeEditor = new RoutedCommand();
        public static readonly RoutedCommand ShowSubsystemEditor = new RoutedCommand();
        public static readonly RoutedCommand NotifyOfElementDragCompletion = new RoutedCommand();

        /// <summary>
        /// Runs once per type. Adding the gesture here makes a left double-click raise
        /// RenameDiagram wherever that command is bound.
        /// </summary>
        static DiagramViewModel()
        {
            RenameDiagram.InputGestures.Add(new MouseGesture(MouseAction.LeftDoubleClick));
        }

        /// <summary>
        /// Paste is entered by PreparePastePreviewFromClipboard. Nothing in this class sets Mode
        /// back afterwards.
        /// </summary>
        public enum EditorMode
        {
            Selection,          // Режим выбора объекта
            RectangleDrawing,   // Режим рисования
            TextDrawing,        // Режим вставки текста
            Paste               // Режим вставки объекта
        }
        private EditorMode mode;
        /// <summary>
        /// Keeps the four Is*Mode flags consistent so that exactly one is true for a defined value,
        /// then picks the cursor. The flags and Cursor change before Mode is announced, so Mode
        /// listeners see them already updated. Only a value outside the enum, such as a cast
        /// integer, reaches the throw.
        /// </summary>
        public EditorMode Mode
        {
            get { return mode; }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    IsTextDrawingMode = mode == EditorMode.TextDrawing;
                    IsRectangleDrawingMode = mode == EditorMode.RectangleDrawing;
                    IsPasteMode = mode == EditorMode.Paste;
                    IsSelectionMode = mode == EditorMode.Selection;

                    switch (mode)
                    {
                        case EditorMode.Selection: Cursor = Cursors.Arrow; break;
                        case EditorMode.RectangleDrawing: Cursor = Cursors.Cross; break;
                        case EditorMode.TextDrawing: Cursor = Cursors.IBeam; break;
                        case EditorMode.Paste: Cursor = Cursors.Arrow; break;
                        default: throw new ArgumentOutOfRangeException();
                    }
                    NotifyPropertyChanged("Mode");
                }
            }
        }
        private Cursor cursor = Cursors.Arrow;
        /// <summary>
        /// Selection and Paste both use the arrow cursor, and drawing modes use cross or I-beam.
        /// </summary>
        public Cursor Cursor
        {
            get { return cursor; }
            set
            {
                if (cursor != value)
                {
                    cursor = value;
                    NotifyPropertyChanged("Cursor");
                }
            }
        }

        private bool isTextDrawingMode;
        /// <summary>
        /// Normally set from Mode. The setter is public, and setting this flag directly does not
        /// change Mode or the other flags.
        /// </summary>
        public bool IsTextDrawingMode
        {
            get { return isTextDrawingMode; }
            set
            {
                if (isTextDrawingMode != value)
                {
                    isTextDrawingMode = value;
                    NotifyPropertyChanged("IsTextDrawingMode");
                }
            }
        }

        private bool isRectangleDrawingMode;
        public bool IsRectangleDrawingMode
        {
            get { return isRectangleDrawingMode; }
            set
            {
                if (isRectangleDrawingMode != value)
                {
                    isRectangleDrawingMode = value;
                    NotifyPropertyChanged("IsRectangleDrawingMode");
                }
            }
        }

        private bool isPasteMode;
        public bool IsPasteMode
        {
            get { return isPasteMode; }
            set
            {
                if (isPasteMode != value)
                {
                    isPasteMode = value;
                    NotifyPropertyChanged("IsPasteMode");
                }
            }
        }

        private bool isSelectionMode;
        public bool IsSelectionMode
        {
            get { return isSelectionMode; }
            set
            {
                if (isSelectionMode != value)
                {
                    isSelectionMode = value;
                    NotifyPropertyChanged("IsSelectionMode");
                }
            }
        }

        /// <summary>
        /// Per-diagram limit and remaining count for functional elements. Initialize starts both at
        /// the per-diagram maximum, and UpdateUsageStatistics recomputes them.
        /// </summary>
        private uint maxNumberOfFunctionalElements;
        private uint numberOfAvailableFunctionalElements;

        public uint MaxNumberOfFunctionalElements
        {
            get { return maxNumberOfFunctionalElements; }
            set
            {
                if (maxNumberOfFunctionalElements != value)
                {
                    maxNumberOfFunctionalElements = value;
                    NotifyPropertyChanged("MaxNumberOfFunctionalElements");
                }
            }
        }

        public uint NumberOfAvailableFunctionalElements
        {
            get { return numberOfAvailableFunctionalElements; }
            set
            {
                if (numberOfAvailableFunctionalElements != value)
                {
                    numberOfAvailableFunctionalElements = value;
                    NotifyPropertyChanged("NumberOfAvailableFunctionalElements");
                }
            }
        }

        /// <summary>
        /// Connection currently being drawn. StartNewConnection sets it, and CompleteNewConnection
        /// clears it in every branch, so it is non-null only between those two calls.
        /// </summary>
        public DiagramConnectionViewModel NewConnection { get; private set; }

        /* Свойства для упрощения доступа к типам DiagramItemViewModel */

        public IEnumerable<DiagramConnectionViewModel> Connections => Items.OfType<DiagramConnectionViewModel>();
        public IEnumerable<DiagramProbeViewModel> Probes => Items.OfType<DiagramProbeViewModel>();
        public IEnumerable<DiagramFunctionalElementViewModel> FunctionalElements => Items.OfType<DiagramFunctionalElementViewModel>();
        /// <summary>
        /// Built as a new list on each access. Loops that remove from Items while walking this list
        /// are not disturbed, but the list goes stale once Items changes.
        /// </summary>
        public IList<DiagramItemViewModelBase> SelectedItems => Items.Where(x => x.IsSelected).ToList();
        public IEnumerable<DiagramSignalViewModel> Signals => Items.OfType<DiagramSignalViewModel>();
        public IEnumerable<DiagramInternalSinkSignalViewModel> InternalSinkSignals => Items.OfType<DiagramInternalSinkSignalViewModel>();
        public IEnumerable<DiagramInternalSourceSignalViewModel> InternalSourceSignals => Items.OfType<DiagramInternalSourceSignalViewModel>();
        public IEnumerable<DiagramBinarySourceSignalViewModel> DigitalSourceSignals => Items.OfType<DiagramBinarySourceSignalViewModel>();

        private bool hasUnsavedChanges;
        /// <summary>
        /// Setting true also marks the owning device, while setting false leaves the device alone.
        /// Device must therefore be assigned before any true assignment, which Initialize does
        /// first.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get { return hasUnsavedChanges; }
            set
            {
                if (hasUnsavedChanges != value)
                {
                    if (value)
                    {
                        Device.HasUnsavedChanges = true;
                    }
                    hasUnsavedChanges = value;
                    NotifyPropertyChanged("HasUnsavedChanges");
                }
            }
        }

        private DeviceViewModel device;
        /// <summary>
        /// Owning device. It supplies project-wide limits and signal bookkeeping, and it is called
        /// after every Undo, Redo, delete and paste.
        /// </summary>
        public DeviceViewModel Device
        {
            get { return device; }
            set
            {
                if (device != value)
                {
                    device = value;
                    NotifyPropertyChanged("Device");
                }
            }
        }

        /// <summary>
        /// MoveEntity adds OffsetPointDragX and OffsetPointDragY to each selected entity's Left and
        /// Top, both for its limit check and for the new position.
        /// </summary>
        public Point CurrentPoint { get; set; }
        public double OffsetPointDragX { get; set; }
        public double OffsetPointDragY { get; set; }

        /// <summary>
        /// Created in Initialize, each wrapping one of the private handlers in the Command handlers
        /// region.
        /// </summary>
        public SimpleCommand AddItemCommand { get; private set; }
        public SimpleCommand SelectAllItemsCommand { get; private set; }
        public SimpleCommand CopySelectionToClipboardCommand { get; private set; }
        public SimpleCommand RemoveSelectedItemsCommand { get; private set; }
        public SimpleCommand ClearSelectionCommand { get; private set; }
        public SimpleCommand CreateNewDiagramCommand { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Initialize runs first because it assigns Device, which the HasUnsavedChanges setter
        /// needs. Number is written to the field, so a new diagram does not start as modified.
        /// </summary>
        public DiagramViewModel(DeviceViewModel deviceVM)
        {
            Initialize(deviceVM);

            Id = Guid.NewGuid();
            number = 1;
            CreationTime = DateTime.Now;
            ModificationTime = DateTime.Now;
            HasUnsavedChanges = false;
        }

        /// <summary>
        /// FromXElement reads the attributes and items. A failure to parse Id or Number there is
        /// thrown out of this constructor.
        /// </summary>
        public DiagramViewModel(DeviceViewModel deviceVM, XElement xelement)
        {
            Initialize(deviceVM);
            FromXElement(xelement);
        }

        /// <summary>
        /// Both counters start at the per-diagram maximum; UpdateUsageStatistics later narrows them
        /// to what the device still allows. The commands are created here, so both constructors
        /// share them.
        /// </summary>
        private void Initialize(DeviceViewModel deviceVM)
        {
            Device = deviceVM;

            NumberOfAvailableFunctionalElements = DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram;
            MaxNumberOfFunctionalElements = DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram;

            AddItemCommand = new SimpleCommand(ExecuteAddItemCommand);
            SelectAllItemsCommand = new SimpleCommand(ExecuteSelectAllItemsCommand);
            RemoveSelectedItemsCommand = new SimpleCommand(ExecuteRemoveSelectedItemsCommand);
            ClearSelectionCommand = new SimpleCommand(ExecuteClearSelectionCommand);
            CreateNewDiagramCommand = new SimpleCommand(ExecuteCreateNewDiagramCommand);
            CopySelectionToClipboardCommand = new SimpleCommand(ExecuteCopySelectionToClipboardCommand);

            Mediator.Instance.Register(this);
        }

        /// <summary>
        /// Конструирование XML-элемента <c>Diagram</c> из данных класса <c>DiagramViewModel</c>
        /// </summary>
        /// <returns>XML-элемент</returns>
        public XElement ToXElement()
        {
            // Serializes the diagram with all of its current items.
            return ToXElement(Items);
        }

        /// <summary>
        /// Конструирование XML-элемента <c>Diagram</c> из данных класса <c>DiagramViewModel</c> с списком элементов диаграммы
        /// возможно отличным от item в классе <c>DiagramViewModel</c>.
        /// </summary>
        /// <param name="diagramItems">Список элементов диаграммы.</param>
        /// <returns>XML-элемент.</returns>
        public XElement ToXElement(IEnumerable<DiagramItemViewModelBase> diagramItems)
        {
            // Side effect: ModificationTime becomes now on every call, even when only a subset of
            // items is written. Items are written in the order given, and loading regroups them by
            // kind anyway.
            var xelement = new XElement(ElementName);
            ModificationTime = DateTime.Now;
            xelement.SetAttributeValue(IdAttributeName, Id.ToString());
            xelement.SetAttributeValue(NumberAttributeName, Number);
            if (Name != null)
            {
                xelement.SetAttributeValue(NameAttributeName, Name);
            }
            // Times are stored in UTC with the "u" pattern, which ends in Z. DateTime.TryParse in
            // FromXElement converts such a string back to local time.
            xelement.SetAttributeValue(CreationTimeAttributeName, CreationTime.ToUniversalTime().ToString("u"));
            xelement.SetAttributeValue(ModificationTimeAttributeName, ModificationTime.ToUniversalTime().ToString("u"));
            xelement.Add(diagramItems.Select(item => item.ToXElement()));

            return xelement;
        }

        /// <summary>
        /// Конструирование объекта <c>DiagramViewModel</c> из XML-элемента <c>Diagram</c>.
        /// </summary>
        /// <param name="xelement">XML-элемент, содержащий данные схемы.</param>
        public void FromXElement(XElement xelement)
        {
            // new Guid and int.Parse throw on a malformed value. They sit outside the try below,
            // so their error leaves this method at once.
            var attribute = xelement.Attribute(IdAttributeName);
            if (attribute != null)
            {
                Id = new Guid(attribute.Value);
            }
            attribute = xelement.Attribute(NumberAttributeName);
            if (attribute != null)
            {
                // Written to the field, so internal sink signals are not renumbered and nothing is
                // marked unsaved. Number must be read before the name, because DefaultName depends
                // on it.
                number = int.Parse(attribute.Value);
            }
            var nameAttribute = xelement.Attributes(NameAttributeName).FirstOrDefault();
            name = nameAttribute == null ? DefaultName : nameAttribute.Value;
            // Both times default to now and are replaced only by attributes that exist and parse.
            CreationTime = DateTime.Now;
            ModificationTime = DateTime.Now;
            attribute = xelement.Attribute(CreationTimeAttributeName);
            if (attribute != null && DateTime.TryParse(attribute.Value, out DateTime parsedTime))
            {
                CreationTime = parsedTime;
            }
            attribute = xelement.Attribute(ModificationTimeAttributeName);
            if (attribute != null && DateTime.TryParse(attribute.Value, out parsedTime))
            {
                ModificationTime = parsedTime;
            }

            // The sequence is lazy and is walked three times, putting elements first, then
            // connections, then probes, the same order DoAdd uses.
            var childElements = xelement.Elements();
            // The catch below names Exception, which inside this class resolves to the nested
            // abstract type declared at the end. Only those errors get the log entry and message
            // box; other errors propagate to the caller, and the items added so far stay in Items.
            try
            {
                foreach (XElement xel in childElements)
                {
                    if (xel.Name != "Connection" && xel.Name != "OscillographProbe")
                    {
                        // Each loaded item gets the history handler, so later user edits on it are
                        // recorded for Undo.
                        DiagramItemViewModelBase item = DiagramItemViewModelBase.Create(xel, this);
                        item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                        Items.Add(item);
                    }
                }
                foreach (XElement xel in childElements)
                {
                    if (xel.Name == "Connection")
                    {
                        DiagramItemViewModelBase item = DiagramItemViewModelBase.Create(xel, this);
                        item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                        Items.Add(item);
                    }
                }
                foreach (XElement xel in childElements)
                {
                    if (xel.Name == "OscillographProbe")
                    {
                        DiagramItemViewModelBase item = DiagramItemViewModelBase.Create(xel, this);
                        item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                        Items.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // The loop stops at the first reported error, so later children are not loaded.
                // Crossings are still marked below for whatever did load.
                Log.Logger.Debug($"{nameof(DiagramViewModel)}(): {e.Message}");
                System.Windows.MessageBox.Show(e.Message, "Чтение схемы", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Runs once, after all connections are present, so every crossing between them is
            // found.
            MarkIntersectionsOfConnections();
        }

        /// <summary>
        /// Обновление текущей схемы из XML-элемента <c>Diagram</c>.
        /// </summary>
        /// <param name="xElement">XML-элемент, содержащий данные схемы.</param>
        public void Update(XElement xElement)
        {
            // Create a import diagram dialog ready to open
            DiagramImportDialog importSignalFieldsDialog = new DiagramImportDialog
            {
                Owner = System.Windows.Application.Current.MainWindow
            };

            // childElements is a lazy sequence over the XML children, and each of the three passes below
            // enumerates it again.
            var childElements = xElement.Elements();

            // Create a copy of the current items.
            var oldItems = new ObservableCollection<DiagramItemViewModelBase>(Items);
            // Remove current items to import new items
            Items.Clear();

            // Items was already cleared above. Any error in this block, whether from item
            // creation, the dialog or the signal check, puts the old items back and throws a new
            // System.Exception with a fixed message. The caught error is not attached to it.
            try
            {
                // Recreate all diagram items with imported data.
                foreach (XElement xel in childElements)
                {
                    if (xel.Name != "Connection" && xel.Name != "OscillographProbe")
                    {
                        DiagramItemViewModelBase item = DiagramItemViewModelBase.Create(xel, this);
                        // Unlike FromXElement, children for which Create returns null are skipped
                        // here.
                        if (item != null)
                        {
                            item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                            Items.Add(item);

                            // Add signals to list to import index ports
                            if (item is DiagramSourceSignalViewModel)
                            {
                                // Only source signals go to the dialog, which lets the user choose
                                // their element indices.
                                importSignalFieldsDialog.Add(xel);
                            }
                        }
                    }
                }
                foreach(XElement xel in childElements)
                {
                    if (xel.Name == "Connection")
                    {
                        DiagramItemViewModelBase item = DiagramItemViewModelBase.Create(xel, this);
                        // Connections that do not complete against the items just created are
                        // dropped, and no history step records the loss.
                        if ((item as DiagramConnectionViewModel).IsCompleted)
                        {
                            item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                            Items.Add(item);
                        }
                    }
                }
                foreach(XElement xel in childElements)
                {
                    if (xel.Name == "OscillographProbe")
                    {
                        DiagramItemViewModelBase item = DiagramItemViewModelBase.Create(xel, this);
                        item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                        Items.Add(item);
                    }
                }

                // Show form import index dialog if it contains signals.
                if (importSignalFieldsDialog.ImportSignals.Count > 0)
                {
                    // PostInit runs before the modal ShowDialog. Only an explicit true result
                    // applies the choices; Cancel or closing leaves the indices as loaded.
                    importSignalFieldsDialog.PostInit();
                    bool? showResult = importSignalFieldsDialog.ShowDialog();
                    if (showResult == true)
                    {
                        // Add ports to signals
                        foreach (ImportSignal importSignal in importSignalFieldsDialog.ImportSignals)
                        {
                            // The id comes from the dialog's list of imported signals. The cast
                            // expects that item to be a source signal now in Items.
                            var sourceSignalVM = (DiagramSourceSignalViewModel)GetItem(new Guid(importSignal.Id));
                            SourceSignal sourceSignal = sourceSignalVM.Attributes as SourceSignal;
                            // The choice belongs to the import's Add step below, not to a step of its own.
                            sourceSignalVM.DiagramItemPropertyChangingEvent -= HandleDiagramItemPropertyChangingEvent;
                            sourceSignal.ElementIndex = importSignal.UserChoice.ElementIndex;
                            sourceSignalVM.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                        }
                    }
                }

                // Update diagram analysis
                ProjectEditorPage.AnewCheckAllSignals.Execute(null, Application.Current.MainWindow);
            }
            catch
            {
                // Restores the old item objects themselves, not copies, so they keep their
                // identity and the handlers already attached to them.
                Items.Clear();
                foreach (DiagramItemViewModelBase item in oldItems)
                {
                    Items.Add(item);
                }
                throw new System.Exception("Ошибка внутри секции 'Diagram'");
            }

            // Generating a history
            var oldAction = new DiagramActionUnit(DiagramActionType.Delete);
            var newAction = new DiagramActionUnit(DiagramActionType.Add);

            foreach (var oldItem in oldItems)
            {
                oldAction.Old.Add(oldItem.ToXElement());
            }
            foreach (var newItem in Items)
            {
                newAction.New.Add(newItem.ToXElement());
            }

            FixAction(oldAction);
            FixAction(newAction);

            // Unlike FromXElement, Number and Name go through their setters, so internal sink
            // signals get the new number. Number is set before Name so that a missing Name falls
            // back to DefaultName with the new number.
            var attribute = xElement.Attribute(NumberAttributeName);
            if (attribute != null)
            {
                Number = int.Parse(attribute.Value);
            }
            var nameAttribute = xElement.Attributes(NameAttributeName).FirstOrDefault();
            if (nameAttribute == null)
            {
                Name = DefaultName;
            }
            else
            {
                Name = nameAttribute.Value;
            }
            HasUnsavedChanges = true;
        }
        #endregion

        #region Editing
        /// <summary>
        /// Moves every selected entity by the given change. The move is clamped so that none
        /// crosses the left or top edge. The smallest Left plus offset and Top plus offset among
        /// the selection set the limit. A NaN coordinate sets that limit to 0, and every later item
        /// then keeps it at 0 or below.
        /// </summary>
        public void MoveEntity(double horizontalChange, double verticalChange, bool snapToGrid)
        {
            double minimumHorizontalChange = Double.MaxValue;
            double minimumVerticalChange = Double.MaxValue;
            var selectedDiagramEntities = SelectedItems.OfType<DiagramEntityViewModel>().ToList();

            foreach (DiagramEntityViewModel item in selectedDiagramEntities)
            {
                // Ensure point is within the diagram
                double possibleHorizontalChangeLimit = ((item.Left + OffsetPointDragX));
                double possibleVerticalChangeLimit = ((item.Top + OffsetPointDragY));

                minimumHorizontalChange = (double.IsNaN(possibleHorizontalChangeLimit)) ? 0 :
                    Math.Min(possibleHorizontalChangeLimit, minimumHorizontalChange);
                minimumVerticalChange = (double.IsNaN(possibleVerticalChangeLimit)) ? 0 :
                    Math.Min(possibleVerticalChangeLimit, minimumVerticalChange);
            }

            // When the limit on an axis is 0 and the change on it is negative, the whole move is
            // refused on both axes, nothing changes and nothing is marked unsaved.
            if ((minimumHorizontalChange != 0 || horizontalChange >= 0) && (minimumVerticalChange != 0 || verticalChange >= 0))
            {
                // Max with the negated limit stops the change at the edge. With the leftmost Left
                // at 30 and a change of -50, the offset is -30 and that item lands on 0. A
                // negative limit works the other way: an item at Left -10 forces an offset of at
                // least +10.
                var horizontalOffset = Math.Round(Math.Max(-minimumHorizontalChange, horizontalChange));
                var verticalOffset = Math.Round(Math.Max(-minimumVerticalChange, verticalChange));

                foreach (var item in selectedDiagramEntities)
                {
                    // Set new Left - X
                    double newLeft = ((item.Left + OffsetPointDragX));
                    if (double.IsNaN(newLeft)) newLeft = 0;

                    // Set new Top - Y
                    double newTop = ((item.Top + OffsetPointDragY));
                    if (double.IsNaN(newTop)) newTop = 0;

                    newLeft += horizontalOffset;
                    newTop += verticalOffset;

                    // Math.Round rounds halves to even. A Left of 37.5 becomes 1.5 cells and
                    // rounds to 2, giving 50, while 12.5 becomes 0.5 cells and rounds to 0. A Top
                    // of 20 becomes 1.6 steps of 12.5 and rounds to 2, giving 25.
                    if (snapToGrid)
                    {
                        newLeft = (Math.Round(newLeft / GridCellWidth) * GridCellWidth);
                        newTop = (Math.Round(newTop / VerticalStep) * VerticalStep);
                    }
                    item.Left = newLeft;
                    item.Top = newTop;
                }
                // Set even when the selection is empty and nothing moved.
                HasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// The unfinished connection is put into Items at once so it is drawn while the user drags
        /// its free end.
        /// </summary>
        public void StartNewConnection(ConnectorViewModel startConnector)
        {
            NewConnection = new DiagramConnectionViewModel(this, startConnector);
            Items.Add(NewConnection);
        }

        /// <summary>
        /// The connection is taken out of Items first. It returns only through AddItemCommand, and
        /// only if every check passes, so a rejected drop leaves no trace.
        /// </summary>
        public void CompleteNewConnection(ConnectorViewModel connector)
        {
            if (NewConnection != null)
            {
                Items.Remove(NewConnection);

                if (connector != null)
                {
                    NewConnection.ConnectToConnector(connector);
                    // Beyond the data-type clause, the check requires a visible target connector,
                    // two connectors of different type, and two different parent elements.
                    if (NewConnection.IsCompleted)
                    {
                        //! 2. Ввод данных с элементов с маркерами-надстройками не допустимо (п.4.4.1.3).
                        bool isConnectCorrect = connector.IsVisible &&
                           NewConnection.SinkConnector.Type != NewConnection.SourceConnector.Type &&
                           (((NewConnection.SinkConnector.DataType == FunctionalElement.DataType.Boolean &&
                              NewConnection.SourceConnector.DataType == FunctionalElement.DataType.Boolean) ||
                             (NewConnection.SinkConnector.DataType != FunctionalElement.DataType.Boolean &&
                              NewConnection.SourceConnector.DataType != FunctionalElement.DataType.Boolean))
                              || ((NewConnection.SinkConnector.DataType == FunctionalElement.DataType.Boolean &&
                                   NewConnection.SourceConnector.DataType != FunctionalElement.DataType.Boolean) ||
                                  (NewConnection.SinkConnector.DataType != FunctionalElement.DataType.Boolean &&
                                   NewConnection.SourceConnector.DataType == FunctionalElement.DataType.Boolean)))
                           && NewConnection.SinkConnector.ParentElementId != NewConnection.SourceConnector.ParentElementId;

                        // Rejects a second connection into an input that already has one: same
                        // sink element and same sink index. NewConnection was removed from Items
                        // above, so it cannot match itself.
                        if (isConnectCorrect)
                        {
                            foreach (var con in Connections)
                            {
                                if (NewConnection.SinkConnector.ParentElementId == con.SinkConnector.ParentElementId
                                    && NewConnection.SinkConnector.Index == con.SinkConnector.Index)
                                {
                                    // Скрытый вход внутреннего сигнала нельзя связать с двумя выходами.
                                    isConnectCorrect = false;
                                    break;
                                }
                            }
                        }

                        if (isConnectCorrect)
                        {
                            // AddItemCommand runs the overlap, limit and signal checks of
                            // ExecuteAddItemCommandWithResult. FixAddAction records an Add step
                            // only if the connection then is in Items.
                            AddItemCommand.Execute(NewConnection);
                            FixAddAction(NewConnection.Id);
                            MarkIntersectionsOfConnections();
                        }

                        // After UpdateZIndex, values run from 1 to the item count, so Count + 1
                        // puts the connection above everything.
                        NewConnection.ZIndex = Items.Count + 1;
                    }
                }
                else
                {
                    // A drop on no connector discards the connection, and crossings are marked
                    // again without it.
                    MarkIntersectionsOfConnections();
                }

                NewConnection = null;
            }
        }

        /// <summary>
        /// Every connection marks its own crossings against the others. Callers run this after any
        /// change that adds, removes or reroutes a connection.
        /// </summary>
        public void MarkIntersectionsOfConnections()
        {
            // Markin intersections of connections for the new one
            foreach (DiagramConnectionViewModel connection in Connections)
            {
                connection.MarkIntersections();
            }
        }
        /// <summary>
        /// Перенумеровать входы внутренних сигналов в соответствии расположению на схеме (сверху вниз, слева-направо).
        /// </summary>
        private void RenumberInternalSinkSignals()
        {
            // Numbers follow the order of the signals in Items, not their position on the canvas:
            // three internal sink signals get 1, 2 and 3 in collection order. Each signal's
            // attributes are cast to InternalSinkSignal.
            int index = 0;
            foreach (DiagramInternalSinkSignalViewModel signal in InternalSinkSignals)
            {
                ((InternalSinkSignal)signal.Attributes).NumberOfInternalOutput = ++index;
            }
        }

        /// <summary>
        /// Removes every connection attached to the connector, together with its probes. No history
        /// step is recorded for this removal. ToList copies the matches first because Items changes
        /// inside the loop.
        /// </summary>
        public void RemoveConnectorConnections(ConnectorViewModel connector)
		{
		    IEnumerable<DiagramConnectionViewModel> connectedConnections = Connections.Where(item => item.IsConnectedTo(connector)).ToList();
		    foreach (DiagramConnectionViewModel connection in connectedConnections)
            {
				RemoveAttachedProbes(connection, null);
				Items.Remove(connection);
			}
            MarkIntersectionsOfConnections();
		}

        /// <summary>
        /// Linear search by id; returns null when no item has it.
        /// </summary>
        public DiagramItemViewModelBase GetItem(Guid itemId)
        {
            return Items.FirstOrDefault(item => item.Id == itemId);
        }

        /// <summary>
        /// Looks in the paste preview lists of elements and connections, not in Items. Until Paste
        /// runs, the ids there are the clipboard's ids.
        /// </summary>
        public DiagramItemViewModelBase GetItemFromPasteList(Guid itemId)
        {
            return pasteListElementsVM.Concat<DiagramItemViewModelBase>(pasteListElementsConVM).FirstOrDefault(item => item.Id == itemId);
        }

        /// <summary>
        /// Lazy: the filter runs against Items each time the result is enumerated.
        /// </summary>
        public IEnumerable<DiagramConnectionViewModel> GetInputConnectionsOfItem(DiagramFunctionalElementViewModel item)
        {
            return Connections.Where(conn => conn.IsConnectedToInput(item));
        }

        public IEnumerable<DiagramConnectionViewModel> GetOutputConnectionsOfItem(DiagramFunctionalElementViewModel item)
        {
            return Connections.Where(conn => conn.IsConnectedToOutput(item));
        }

        /// <summary>
        /// Recomputes the element limit shown for this diagram. When the device still has at least
        /// a full diagram's worth, the diagram keeps the per-diagram cap and subtracts its own real
        /// elements: with a cap of 50 and 7 real elements, 43 remain. Otherwise both values equal
        /// the device's remaining count.
        /// </summary>
        public void UpdateUsageStatistics()
        {
            Device.UpdateUsageStatistics();

            if (Device.NumberOfAvailableFunctionalElements >= DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram)
            {
                MaxNumberOfFunctionalElements = DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram;
                NumberOfAvailableFunctionalElements = DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram - GetCountOfReallyFunctionalElements();
            }
            else
            {
                MaxNumberOfFunctionalElements = Device.NumberOfAvailableFunctionalElements;
                NumberOfAvailableFunctionalElements = Device.NumberOfAvailableFunctionalElements;
            }
        }

        /// <summary>
        ///  Класс для элементов , которые не содержат функциональный блок в своём конструкторе.
        ///  Чтобы не блокировать по модели устройства кол-во разрешённых функциональных блоков , 
        ///  то это применяется.
        /// </summary>
        public uint GetCountOfReallyFunctionalElements()
        {
            return (uint)(this.FunctionalElements.Count() - this.InternalSinkSignals.Count() - this.InternalSourceSignals.Count());
        }

        /// <summary>
        /// Moves each selected item up one step by swapping ZIndex with the one item at the target
        /// index. Selected items are taken top-down, and the i-th may rise no higher than the
        /// highest ZIndex minus i, so a block already at the top stays put. Example with ZIndex
        /// 0 to 4, selected at 4 and 2: 4 stays, and 2 swaps with the item at 3.
        /// </summary>
        public void BringForwardSelectedItems()
        {
            var oldItems = new List<XElement>();
            var selectedItems = SelectedItems.OrderByDescending(item => item.ZIndex).ToList();
            // One past the highest ZIndex, or 0 for an empty diagram. It caps how high the i-th
            // selected item may rise.
            int maxIndex = Items.Count == 0 ? 0 : Items.Max(item => item.ZIndex) + 1;

            for (int i = 0; i < selectedItems.Count; i++)
            {
                int oldIndex = selectedItems[i].ZIndex;
                // Each item rises by one, but never above the highest index minus i.
                int newIndex = Math.Min(maxIndex - 1 - i, oldIndex + 1);

                if (oldIndex != newIndex)
                {
                    // Для Ctrl+Z
                    oldItems.Add(selectedItems[i].ToXElement());

                    // Перемещение
                    selectedItems[i].ZIndex = newIndex;

                    // Для Ctrl+Z
                    foreach (var itemForReZ in Items.Where(item => item.ZIndex == newIndex))
                    {
                        // Only the first other item at the target index is swapped. If none sits
                        // there, the selected item simply takes the free index.
                        if (itemForReZ != selectedItems[i])
                        {
                            oldItems.Add(itemForReZ.ToXElement());
                            itemForReZ.ZIndex = oldIndex;
                            break;
                        }
                    }
                }
            }

            // Only items that actually moved, and the items they swapped with, are recorded, each
            // as it was before the change.
            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Renumbers every item densely from 0 in its current z-order. Unselected items come first
        /// and keep their relative order, and the selected items follow on top. With five items and
        /// the selection at 1 and 3, the other three get 0, 1 and 2, and the selected ones get 3
        /// and 4.
        /// </summary>
        public void BringToFrontSelectedItems()
        {
            var oldItems = new List<XElement>();
            var selectedItems = SelectedItems.OrderBy(item => item.ZIndex).ToList();
            var allItems = Items.OrderBy(item => item.ZIndex).ToList();
            int countOfAll = allItems.Count;
            int j = 0;
            int noSelectedItemsIndex = 0;

            foreach (var item in allItems)
            {
                // Every item is recorded, moved or not, because the renumbering can shift any of
                // them.
                oldItems.Add(item.ToXElement());

                // Перемещение
                if (selectedItems.Contains(item))
                {
                    item.ZIndex = countOfAll - selectedItems.Count + j++;
                }
                else
                {
                    // Перемещение
                    item.ZIndex = noSelectedItemsIndex++;
                }
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Mirror of BringForwardSelectedItems, taking the selection bottom-up. The i-th selected
        /// item may sink no lower than i. With ZIndex 0 to 4 and the selection at 0 and 2, the item
        /// at 0 stays, and the item at 2 goes to 1 and swaps with the item there.
        /// </summary>
        public void SendBackwardSelectedItems()
        {
            var oldItems = new List<XElement>();
            var selectedItems = SelectedItems.OrderBy(item => item.ZIndex).ToList();

            for (int i = 0; i < selectedItems.Count; i++)
            {
                int oldIndex = selectedItems[i].ZIndex;
                int newIndex = Math.Max(i, oldIndex - 1);

                if (oldIndex != newIndex)
                {
                    // Для Ctrl+Z
                    oldItems.Add(selectedItems[i].ToXElement());

                    // Перемещение
                    selectedItems[i].ZIndex = newIndex;

                    // Для Ctrl+Z
                    foreach (var itemForReZ in Items.Where(item => item.ZIndex == newIndex))
                    {
                        if (itemForReZ != selectedItems[i])
                        {
                            oldItems.Add(itemForReZ.ToXElement());
                            itemForReZ.ZIndex = oldIndex;
                            break;
                        }
                    }
                }
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Selected items get 0 up to the selection count minus 1 in their current order, and the
        /// others follow from there. Every item is recorded for Undo.
        /// </summary>
        public void SendToBackSelectedItems()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OrderBy(item => item.ZIndex).ToList();
            var allItems = Items.OrderBy(item => item.ZIndex).ToList();

            int j = 0;
            int noSelectedItemsIndex = 0;

            foreach (var item in allItems)
            {
                oldItems.Add(item.ToXElement());

                // Перемещение
                if (selectedItems.Contains(item))
                {
                    item.ZIndex = j++;
                }
                else
                {
                    // Перемещение
                    item.ZIndex = selectedItems.Count + noSelectedItemsIndex++;
                }
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Needs at least one selected entity; Max over an empty sequence throws. The integer
        /// division truncates the common bottom to a cell boundary, so bottoms of 60 and 110 give
        /// 110, then 4 cells, then 100, and each Top becomes 100 minus its Height.
        /// </summary>
        public void AlignSelectedItemsOnBottom()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OfType<DiagramEntityViewModel>();
            double maxBottom = selectedItems.Max(item => item.Top + item.Height);
            maxBottom = ((int)maxBottom / (int)GridCellHeight) * GridCellHeight;

            foreach (DiagramEntityViewModel itemVM in selectedItems)
            {
                oldItems.Add(itemVM.ToXElement());

                itemVM.Top = maxBottom - itemVM.Height;
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Needs at least one selected entity. The smallest Top is truncated to a cell boundary, so
        /// a minimum of 37 gives 25 and every selected item moves up to 25.
        /// </summary>
        public void AlignSelectedItemsOnTop()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OfType<DiagramEntityViewModel>();
            double minTop = selectedItems.Min(item => item.Top);
            minTop = ((int)minTop / (int)GridCellHeight) * GridCellHeight;

            foreach (DiagramEntityViewModel itemVM in selectedItems)
            {
                oldItems.Add(itemVM.ToXElement());

                itemVM.Top = minTop;
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Same as the top alignment on the horizontal axis: a smallest Left of 60 gives 50 for
        /// every selected item. An empty selection makes Min throw.
        /// </summary>
        public void AlignSelectedItemsOnLeft()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OfType<DiagramEntityViewModel>();
            double minLeft = selectedItems.Min(item => item.Left);
            minLeft = ((int)minLeft / (int)GridCellWidth) * GridCellWidth;

            foreach (DiagramEntityViewModel itemVM in selectedItems)
            {
                oldItems.Add(itemVM.ToXElement());

                itemVM.Left = minLeft;
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Right edges of 80 and 130 give 130, truncated to 125, and each Left becomes 125 minus
        /// its Width, so even the rightmost item moves left by 5. An empty selection makes Max
        /// throw.
        /// </summary>
        public void AlignSelectedItemsOnRight()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OfType<DiagramEntityViewModel>();
            double maxRight = selectedItems.Max(item => item.Left + item.Width);
            maxRight = ((int)maxRight / (int)GridCellWidth) * GridCellWidth;

            foreach (DiagramEntityViewModel itemVM in selectedItems)
            {
                oldItems.Add(itemVM.ToXElement());

                itemVM.Left = maxRight - itemVM.Width;
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Works on the first selected connection only and does nothing when none is selected. The
        /// factory result is cast to DiagramOscillographProbeViewModel.
        /// </summary>
        public void AttachOscillographProbeToSelectedConnection()
        {
            DiagramConnectionViewModel connection = SelectedItems.OfType<DiagramConnectionViewModel>().FirstOrDefault();
            if (connection != null)
            {
                var probe = DiagramEntityViewModel.Create("OscillographProbe", this) as DiagramOscillographProbeViewModel;
                probe.ZIndex = this.Items.Count;
                probe.IsSelected = true;
                probe.IsInvalid = false;
                // The probe is attached before AddItemCommand runs, so it is linked to its
                // connection by the time it enters Items.
                probe.Attach(connection);
                AddItemCommand.Execute(probe);
                // A zero move with snapping puts the selected entities, the new probe among them,
                // on the grid.
                this.MoveEntity(0, 0, true);
                FixAddAction(probe.Id);
            }
        }

        /// <summary>
        /// Averages the centres, then truncates each new Left to a cell boundary. With centres at
        /// 50 and 100 the average is 75: an item 50 wide gets 50, and one 30 wide gets 60,
        /// truncated to 50. Average throws on an empty selection.
        /// </summary>
        public void CentreSelectedItemsHorizontally()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OfType<DiagramEntityViewModel>();
            double averageCentreX = selectedItems.Average(item => item.Left + (item.Width / 2));

            foreach (DiagramEntityViewModel itemVM in selectedItems)
            {
                oldItems.Add(itemVM.ToXElement());

                itemVM.Left = ((int)(averageCentreX - (itemVM.Width / 2)) / (int)GridCellWidth) * GridCellWidth;
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Same as the horizontal case on Top and Height: each item is centred on the mean centre
        /// Y, then truncated to a cell boundary.
        /// </summary>
        public void CentreSelectedItemsVertically()
        {
            var oldItems = new List<XElement>();

            var selectedItems = SelectedItems.OfType<DiagramEntityViewModel>();
            double averageCentreY = selectedItems.Average(item => item.Top + (item.Height / 2));

            foreach (DiagramEntityViewModel itemVM in selectedItems)
            {
                oldItems.Add(itemVM.ToXElement());

                itemVM.Top = ((int)(averageCentreY - (itemVM.Height / 2)) / (int)GridCellHeight) * GridCellHeight;
            }

            CheckModification(oldItems);
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Must run before ItemDragCompleted, which reads both snapshots. Every selected item is
        /// captured, because a drag moves the whole selection.
        /// </summary>
        public void ItemDragStarted(DiagramEntityViewModel item)
        {
            draggableItemUnderCursor = item.ToXElement();
            dragAction = new DiagramActionUnit(DiagramActionType.Properties);
            foreach (var itemVM in SelectedItems)
            {
                dragAction.Old.Add(itemVM.ToXElement());
            }
        }
        /// <summary>
        /// Rebuilds the dragged item from its start snapshot only to compare geometry. The result
        /// is true only when position or size really changed and the new placement was kept.
        /// </summary>
        public bool ItemDragCompleted(DiagramEntityViewModel item)
        {
            // Проверка на реальное изменения положения объекта или его размера
            var oldItem = DiagramItemViewModelBase.Create(draggableItemUnderCursor, this) as DiagramEntityViewModel;
            var isItemChanged = (oldItem.Left != item.Left || oldItem.Top != item.Top ||
                                 oldItem.Width != item.Width || oldItem.Height != item.Height);

            // Если изменения существуют, то проверяем выбранные элементы с другими 
            // на пересечение , для того чтобы их не перемещали на друг – друга.
            if (isItemChanged)
            {
                // A collision shows the warning and puts every selected item back from the start
                // snapshots. The internal signal links and variables are then rebuilt, since the
                // restore went around the history handler.
                if (!CheckOverlayElementsToDrag(SelectedItems, true))
                {
                    DoModification(dragAction.Old);
                    RenumberInternalSinkSignals();
                    Device.InitializeLinksBetweenInternalSignals();
                    Device.CheckAllSignals();
                    Device.InitializeVariableValues();
                    isItemChanged = false;
                }
                // The moved or restored elements' connections are routed anew: their crossings are
                // marked again.
                MarkIntersectionsOfConnections();
            }

            if (isItemChanged)
            {
                // The step holds only the start snapshots; Undo fills in the new state when it
                // runs.
                FixAction(dragAction);
                HasUnsavedChanges = true;
            }

            // Raised whether the drag was kept, reverted or changed nothing.
            NotifyOfElementDragCompletion.Execute(null, null);
            return isItemChanged;
        }

        /// <summary>
        /// Для обработки изменения высоты функц. блоков с табл. входами 
        /// и их новое расположение на схеме (наложения).
        /// </summary>
        public bool CheckForOverlayWhenHeightChanged(double oldHeight)
        {
            // True when nothing is selected or the first selected item's height equals oldHeight.
            // Otherwise the selection is checked without a message, and the first selected item is
            // treated as an entity.
            bool noOverlayFound = true;

            if ((SelectedItems.Count != 0) && ((SelectedItems[0] as DiagramEntityViewModel).Height != oldHeight))
            {
                noOverlayFound = CheckOverlayElementsToDrag(SelectedItems, false);
            }

            return noOverlayFound;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Steps before actionsPtr are done and can be undone; steps from actionsPtr to the end
        /// were undone and can be redone. FixAction keeps the list at most actionsCountMax long.
        /// </summary>
        private IList<DiagramActionUnit> actions = new List<DiagramActionUnit>(); // история действий
        private int actionsPtr = 0; // указатель на текущую позицию в истории действий 
                                    // Для ограничения по удалению первой истории действий : 100 (парные действия 50)
        private const int actionsCountMax = 100;

        /// <summary>
        /// Replaced by ItemDragStarted on each drag and recorded by ItemDragCompleted if the move
        /// is kept.
        /// </summary>
        private DiagramActionUnit dragAction = new DiagramActionUnit(DiagramActionType.Properties);
        /// <summary>
        /// Start snapshot of the dragged item, used only for the geometry comparison after the
        /// drop.
        /// </summary>
        private XElement draggableItemUnderCursor;

        public bool CanUndo => (actionsPtr != 0);
        public void Undo()
        {
            // Steps back first, so actions[actionsPtr] is the step being undone and stays there
            // for Redo.
            if (CanUndo)
            {
                actionsPtr--; //текущее действие
                DiagramActionUnit action = actions[actionsPtr];

                switch (action.Type)
                {
                    // Undoing an Add deletes the items it added, and undoing a Delete recreates
                    // the snapshots it removed.
                    case DiagramActionType.Add:
                        DoDelete(action.New);
                        break;
                    case DiagramActionType.Delete:
                        DoAdd(action.Old);
                        break;
                    case DiagramActionType.Properties:
                        // Before restoring the old snapshots, the current state of each item is
                        // appended to New for Redo. Each listed id must be present in Items.
                        DiagramItemViewModelBase item;
                        foreach (var xel in action.Old)
                        {
                            item = GetItem(new Guid(xel.Attribute(IdAttributeName).Value));
                            action.New.Add(item.ToXElement());
                        }
                        DoModification(action.Old);
                        break;
                    default:
                        // Only a step type outside the three handled ones gets here.
                        MessageBox.Show("Ошибка! Функция Undo()");
                        break;
                }

                // Перемаркировка связей для перекрывания новых связей
                MarkIntersectionsOfConnections();
                // Перенумеровка внутренних входов на схеме
                RenumberInternalSinkSignals();
                // Связанности между внутренними сигналами.
                Device.InitializeLinksBetweenInternalSignals();
                // Перечитываем все сигналы.
                Device.CheckAllSignals();
                // Значения переменных.
                Device.InitializeVariableValues();
                // Лимит разрешённых функциональных элементов. Справа вверху.
                UpdateUsageStatistics();
            }
        }

        /// <summary>
        /// Redo does not check this itself; the caller must, or actions[actionsPtr] is read past
        /// the end of the list.
        /// </summary>
        public bool CanRedo()
        {
            return actionsPtr < actions.Count;
        }
        public void Redo()
        {
            // Replays the step at the pointer forward: Add recreates New, Delete removes Old, and
            // Properties applies the New captured by the last Undo. The pointer then moves past
            // the step.
            DiagramActionUnit action = actions[actionsPtr];
            switch (action.Type)
            {
                case DiagramActionType.Add:
                    DoAdd(action.New);
                    break;
                case DiagramActionType.Delete:
                    DoDelete(action.Old);
                    break;
                case DiagramActionType.Properties:
                    DoModification(action.New);
                    break;
                default:
                    MessageBox.Show("Ошибка! Функция Redo()");
                    break;
            }
            actionsPtr++; //следующее действие

            // Перемаркировка связей для перекрывания новых связей
            MarkIntersectionsOfConnections();
            // Перенумеровка внутренних входов на схеме
            RenumberInternalSinkSignals(); 
            // Связанности между внутренними сигналами.
            Device.InitializeLinksBetweenInternalSignals();
            // Перечитываем все сигналы.
            Device.CheckAllSignals();
            // Значения переменных.
            Device.InitializeVariableValues();
            // Лимит разрешённых функциональных элементов. Справа вверху.
            UpdateUsageStatistics();
        }

        /// <summary>
        /// Фиксирование действия элемента схемы на DragAndDrop или Click 
        /// для последующего Undo.
        /// </summary>
        /// <param name="itemId">Идентификатор элемента схемы.</param>
        public void FixAddAction(Guid itemId)
        {
            // Records nothing when the id is not in Items, as when an add was refused.
            DiagramItemViewModelBase item = GetItem(itemId);
            if (item != null)
            {
                var action = new DiagramActionUnit(DiagramActionType.Add);
                action.New.Add(item.ToXElement());
                FixAction(action);
            }
        }

        /// <summary>
        /// Appends a step and keeps the pointer equal to the count. With 100 steps and none undone,
        /// the oldest goes, the count drops to 99, the new step makes it 100 again, and the pointer
        /// stays 100. With steps undone, those are cut first, so a new edit ends any Redo.
        /// </summary>
        private void FixAction(DiagramActionUnit action)
        {
            // A full history with nothing undone drops its oldest step; otherwise the undone steps
            // are dropped first.
            if (actions.Count == actionsCountMax && actionsPtr == actionsCountMax)
            {
                actions.Remove(actions.First());
            }
            else
            {
                while (actions.Count != actionsPtr)
                {
                    actions.Remove(actions.Last());
                }
                actionsPtr++;
            }
            actions.Add(action);
            // Every recorded edit puts the device back into editing mode and flags unsaved
            // changes.
            Device.OperationMode = TypeOfOperationMode.Editing;
            HasUnsavedChanges = true;
        }

        private void DoDelete(IList<XElement> list)
        {
            DiagramItemViewModelBase item;
            foreach (var xel in list)
            {
                // An id not found in Items gives null, which every step below tolerates, so
                // snapshots of items already gone are skipped.
                item = GetItem(new Guid(xel.Attribute(IdAttributeName).Value));
                Items.Remove(item);
                (item as DiagramProbeViewModel)?.Detach();
                // Links to the removed item go, as in the Delete command; Undo and Redo link the
                // items found again afterwards.
                var attributes = (item as DiagramEntityViewModel)?.Attributes;
                (attributes as Variable)?.DisassociateFromAllValues();
                (attributes as InternalSinkSignal)?.DisassociateFromAllInputs();
                if (attributes is VariableValue value) value.ReferencedVariable?.DisassociateFromValue(value);
                if (attributes is InternalSourceSignal source) source.AssociatedOutput?.DisassociateFromInput(source);
            }
        }

        /// <summary>
        /// Elements are added before connections because a connection resolves its end elements by
        /// id from Items, and probes come last because a probe finds its connection there. Delete
        /// steps list connections before the elements they touch, so the order of the list cannot
        /// be relied on.
        /// </summary>
        private void DoAdd(IList<XElement> list)
        {
            DiagramItemViewModelBase item;
            foreach (var xel in list)
            {
                if (xel.Name != "Connection" && xel.Name != "OscillographProbe")
                {
                    item = DiagramItemViewModelBase.Create(xel, this);
                    item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                    Items.Add(item);
                }
            }
            // Runs all connections, then all probes, after every element of the list is back in
            // Items.
            foreach (var name in new[] { "Connection", "OscillographProbe" })
            foreach (var xel in list)
            {
                if (xel.Name == name)
                {
                    item = DiagramItemViewModelBase.Create(xel, this);
                    item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                    Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Restores each item in place from its snapshot. Each id must be in Items, or the handler
        /// line throws on null.
        /// </summary>
        private void DoModification(IList<XElement> list)
        {
            foreach (var xel in list)
            {
                DiagramItemViewModelBase item = GetItem(new Guid(xel.Attribute(IdAttributeName).Value));
                // Detached so that the property changes from FromXElement do not record new
                // history steps.
                item.DiagramItemPropertyChangingEvent -= HandleDiagramItemPropertyChangingEvent;
                item.FromXElement(xel);
                item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                if (item is DiagramFunctionalElementViewModel element)
                {
                    // Rebinds the element's connections to its current Inputs and Outputs at the
                    // same indices.
                    UpdateFunctionalElementConnections(element);
                }
            }
        }

        #endregion

        #region Paste
        /// <summary>
        /// Filled by PreparePastePreviewFromClipboard and read by Paste. pasteListConnections holds
        /// the raw XML of completed connections, pasteListElementsConVM their preview view-models,
        /// and pasteListElementsVM the entities and probes. They persist between the two calls.
        /// </summary>
        readonly IList<XElement> pasteListConnections = new List<XElement>();
        readonly IList<DiagramConnectionViewModel> pasteListElementsConVM = new List<DiagramConnectionViewModel>();
        readonly IList<DiagramEntityViewModel> pasteListElementsVM = new List<DiagramEntityViewModel>();

        /// <summary>
        /// The click is floored to a cell corner: X of 63 gives 2.52 cells, floored to 2, giving
        /// 50. The overlap check shifts the preview entities by that point in place before testing
        /// them, and an overlap ends the paste before any change to Items.
        /// </summary>
        public void Paste(Point mouseClickPoint)
        {
            var newIdReferences = new Dictionary<Guid, Guid>();
            var listItemForFixAdd = new List<DiagramItemViewModelBase>();

            double x = Math.Floor((mouseClickPoint.X / GridCellWidth)) * GridCellWidth;
            double y = Math.Floor((mouseClickPoint.Y / GridCellHeight)) * GridCellHeight;

            if (!CheckOverlayElementsToPaste(pasteListElementsVM, x, y))
            {
                return;
            }

            // Вставка эл-в схемы.
            foreach (DiagramEntityViewModel elementVM in pasteListElementsVM)
            {
                // The old-to-new id map is later used to remap parents, connection ends and
                // probes. Probes get a new id too but are added after the connections.
                Guid newElementId = Guid.NewGuid();
                newIdReferences.Add(elementVM.Id, newElementId);
                elementVM.Id = newElementId;

                // Probes are added after the connections, below.
                if (elementVM is DiagramProbeViewModel)
                {
                    continue;
                }

                // A refusal, for example at the element limit, stops adding the rest. Its id is
                // already mapped, but it is not in Items, so connections to it get a null
                // connector below and are skipped.
                if (!ExecuteAddItemCommandWithResult(elementVM))
                {
                    break;
                }
                listItemForFixAdd.Add(elementVM);
            }

            foreach (var elementVM in listItemForFixAdd.Cast<DiagramEntityViewModel>())
            {
                if (elementVM.ParentId != Guid.Empty)
                {
                    // The parent must be one of the entities mapped above; otherwise the
                    // dictionary indexer throws. Only top-level entities, those without a parent,
                    // end up selected.
                    elementVM.ParentId = newIdReferences[elementVM.ParentId];
                }

                if (elementVM.ParentId == Guid.Empty)
                {
                    elementVM.IsSelected = true;
                }
            }

            foreach (XElement connectionXElement in pasteListConnections)
            {
                string connectionName = connectionXElement.Name.ToString();
                // Built incomplete from the raw XML, so the ends are not resolved against the
                // clipboard ids. They are wired below through the id map to the connectors of the
                // newly added elements, found by connector name.
                var connectionVM = DiagramItemViewModelBase.CreateIncomplete(connectionName, this) as DiagramConnectionViewModel;
                connectionVM.FromXElementIncomplete(connectionXElement);

                Guid sourceId = DiagramConnectionViewModel.GetSourceId(connectionXElement);
                Guid sinkId = DiagramConnectionViewModel.GetSinkId(connectionXElement);

                Guid newConnectionId = Guid.NewGuid();
                newIdReferences.Add(connectionVM.Id, newConnectionId);
                connectionVM.Id = newConnectionId;

                // Skips connections whose source or sink element was not among the pasted
                // entities.
                if (newIdReferences.ContainsKey(sourceId) && newIdReferences.ContainsKey(sinkId))
                {
                    connectionVM.SourceConnector = GetConnectorViewModel(newIdReferences[sourceId],
                        DiagramConnectionViewModel.GetSourceConnectorName(connectionXElement));
                    connectionVM.SinkConnector = GetConnectorViewModel(newIdReferences[sinkId],
                        DiagramConnectionViewModel.GetSinkConnectorName(connectionXElement));

                    connectionVM.IsSelected = true;

                    if (connectionVM.SourceConnector != null && connectionVM.SinkConnector != null)
                    {
                        AddItemCommand.Execute(connectionVM);
                        // Update runs after the connection is in Items and has both connectors.
                        connectionVM.Update();
                        listItemForFixAdd.Add(connectionVM);
                    }
                }
            }

            // A probe is pasted only onto its pasted connection, on a free channel of its own.
            // Otherwise it leaves the channel it took in the preview.
            foreach (var probeVM in pasteListElementsVM.OfType<DiagramProbeViewModel>())
            {
                // probeVM.Connection is still the preview connection with its clipboard id. The
                // map gives the new id, and GetItem confirms that connection really was added.
                if (probeVM.Connection != null && newIdReferences.TryGetValue(probeVM.Connection.Id, out Guid connectionId) &&
                    GetItem(connectionId) is DiagramConnectionViewModel connectionVM)
                {
                    probeVM.IsSelected = true;
                    probeVM.Attach(connectionVM);
                    AddItemCommand.Execute(probeVM);
                    listItemForFixAdd.Add(probeVM);
                }
                else
                {
                    probeVM.Detach();
                }
            }

            // Маркировка соединений.
            MarkIntersectionsOfConnections();
            // Links between internal signals and variable values, as on loading.
            Device.InitializeLinksBetweenInternalSignals();
            Device.InitializeVariableValues();

            // FixAction
            var action = new DiagramActionUnit(DiagramActionType.Add);
            foreach (var item in listItemForFixAdd)
            {
                action.New.Add(item.ToXElement());
            }
            FixAction(action);

            // Renumbers the z-order from 1 with the pasted items included.
            UpdateZIndex();
            // The pasted items are now the selection, since the preview cleared the old one, so
            // they replace the clipboard contents with their new ids and positions.
            CopySelectionToClipboardCommand.Execute(null);
            HasUnsavedChanges = true;
        }

        public void PreparePastePreviewFromClipboard(out IList<DiagramItemViewModelBase> elementsToPaste, out Size pastePreviewSize)
        {
            // Paste from the clipboard
            XElement xElementRoot = null;

            elementsToPaste = new List<DiagramItemViewModelBase>();
            pastePreviewSize = new Size();
     
            // Reads the string that ExecuteCopySelectionToClipboardCommand stores under the Xaml
            // format. Malformed XML makes XElement.Load throw out of this method.
            if (Clipboard.ContainsData(DataFormats.Xaml))
            {
                var data = Clipboard.GetData(DataFormats.Xaml) as string;
                if (!string.IsNullOrEmpty(data))
                {
                    xElementRoot = XElement.Load(new StringReader(data));
                }
            }

            if (xElementRoot != null)
            {
                // Every child except connections and internal signals counts toward the limit,
                // probes and sink signals included. It must fit both this diagram's and the
                // device's remaining counts.
                int functionalElementCount = xElementRoot.Elements().Count(element =>
                                                                              element.Name != "Connection" &&
                                                                              element.Name != "InternalSinkSignal" &&
                                                                              element.Name != "InternalSourceSignal");
                int outputSignalCount = xElementRoot.Elements().Count(element => 
                                                                         element.Name == "BinarySinkSignal" ||
                                                                         element.Name == "AnalogSinkSignal");

                if (functionalElementCount > NumberOfAvailableFunctionalElements
                    || functionalElementCount > Device.NumberOfAvailableFunctionalElements)
                {
                    // The limit checks throw before the mode, the selection or the paste lists
                    // change.
                    throw new TooManyFunctionalElements();
                }
                else if (outputSignalCount > Device.NumberOfAvailableOutputSignals)
                {
                    throw new TooManyOutputSignals();
                }
                else
                {
                    // The selection is cleared so that after the paste only the pasted items are
                    // selected, and the lists are reset so that nothing from an earlier preview
                    // remains.
                    Mode = EditorMode.Paste;
                    ClearSelectionCommand.Execute(null);

                    pasteListConnections.Clear();
                    pasteListElementsConVM.Clear();
                    pasteListElementsVM.Clear();

                    foreach (XElement xel in xElementRoot.Elements())
                    {
                        if (xel.Name != "Connection" && xel.Name != "OscillographProbe")
                        {
                            Log.Logger.Debug($"ExecutePasteFromClipboardCommand(): " +
                                             $"Element={xel.Name}, ID={xel.Attribute(IdAttributeName).Value}");
                            // Every child that is neither a connection nor a probe is cast to an
                            // entity. Pasted variables have SetUniqueNameCopy applied already in
                            // the preview.
                            var item = (DiagramEntityViewModel)DiagramItemViewModelBase.Create(xel, this);
                            if (item is DiagramVariableViewModel variableItem)
                            {
                                (variableItem.Attributes as Variable)?.SetUniqueNameCopy();
                            }
                            pasteListElementsVM.Add(item);
                        }
                    }

                    foreach (XElement xel in xElementRoot.Elements())
                    {
                        if (xel.Name == "Connection")
                        {
                            Log.Logger.Debug($"ExecutePasteFromClipboardCommand(): Element={xel.Name}, " +
                                             $"ID={xel.Attribute(IdAttributeName).Value}, " +
                                             $"SourceID={xel.Attribute("SourceId").Value}, " +
                                             $"SinkID={xel.Attribute("SinkId").Value}");
                            // Only connections for which Create yields IsCompleted are kept. The
                            // raw XML goes to Paste, and the view-model serves the preview.
                            var item = (DiagramConnectionViewModel)DiagramItemViewModelBase.Create(xel, this);
                            if (item.IsCompleted)
                            {
                                pasteListConnections.Add(xel);
                                pasteListElementsConVM.Add(item);
                            }
                        }
                    }

                    // Probes come last, so a probe finds its connection among the pasted ones.
                    foreach (XElement xel in xElementRoot.Elements("OscillographProbe"))
                    {
                        pasteListElementsVM.Add((DiagramEntityViewModel)DiagramItemViewModelBase.Create(xel, this));
                    }

                    // Calculates the number of free columns left/right and rows up/bottom
                    // Select the four extreme coordinates values from the paste list elements items
                    double leftmost = 0;
                    double topmost = 0;
                    if (pasteListElementsVM.Count > 0)
                    {
                        leftmost = pasteListElementsVM[0].Left;
                        topmost = pasteListElementsVM[0].Top;
                    }

                    foreach (DiagramEntityViewModel diagramItem in pasteListElementsVM)
                    {
                        leftmost = Math.Min(leftmost, diagramItem.Left);
                        topmost = Math.Min(topmost, diagramItem.Top);
                    }

                    // Moves the group so its top-left corner sits at one cell from the left and 0
                    // from the top. Entities at Left 100 and 175 and Top 50 and 75 end up at Left
                    // 25 and 100 and Top 0 and 25.
                    foreach (var diagramItem in pasteListElementsVM)
                    {
                        diagramItem.Left -= leftmost;
                        diagramItem.Top -= topmost;

                        diagramItem.Left += GridCellWidth;
                    }

                    // Diagram item paste preview has to be a bit wider than the current diagram
                    // spreaded on all canvas
                    if (pasteListElementsVM.Count > 0)
                    {
                        // The preview size is the farthest right and bottom edges, plus one more
                        // cell of width. A rightmost edge at 150 gives a width of 175.
                        pastePreviewSize.Width = pasteListElementsVM[0].Left + pasteListElementsVM[0].Width;
                        pastePreviewSize.Height = pasteListElementsVM[0].Top + pasteListElementsVM[0].Height;
                    }

                    foreach (DiagramEntityViewModel diagramItem in pasteListElementsVM)
                    {
                        pastePreviewSize.Width = Math.Max(pastePreviewSize.Width, diagramItem.Left + diagramItem.Width);
                        pastePreviewSize.Height = Math.Max(pastePreviewSize.Height, diagramItem.Top + diagramItem.Height);

                        elementsToPaste.Add(diagramItem);
                    }

                    pastePreviewSize.Width += GridCellWidth;

                    foreach (DiagramConnectionViewModel diagramConnection in pasteListElementsConVM)
                    {
                        // Connection info
                        ConnectorViewModel sourceConnector = new ConnectorViewModel(diagramConnection.SourceConnector);
                        ConnectorViewModel sinkConnector = new ConnectorViewModel(diagramConnection.SinkConnector);

                        foreach (var element in pasteListElementsVM)
                        {
                            if (diagramConnection.SourceConnector != null && diagramConnection.SinkConnector != null)
                            {
                                if (element.Id == diagramConnection.SourceConnector.ParentElementId)
                                {
                                    sourceConnector.ParentElement = (DiagramFunctionalElementViewModel)element;
                                }
                                if (element.Id == diagramConnection.SinkConnector.ParentElementId)
                                {
                                    sinkConnector.ParentElement = (DiagramFunctionalElementViewModel)element;
                                }
                            }
                        }

                        var connection = new DiagramConnectionViewModel(this, sourceConnector, sinkConnector);
                        elementsToPaste.Add(connection);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only entities from the list and checks them against Items, with the warning shown
        /// by default.
        /// </summary>
        private bool CheckOverlayElementsToDrag(IList<DiagramItemViewModelBase> selectedItems, bool isOutputMessageErr = true)
	    {
		    IList<DiagramEntityViewModel> selectedItemsWithElements = new List<DiagramEntityViewModel>();
		    foreach (var item in selectedItems)
		    {
			    if (item is DiagramEntityViewModel entItem)
			    {
				    selectedItemsWithElements.Add(entItem);
			    }
		    }

		    return CheckOverlayElements(selectedItemsWithElements, isOutputMessageErr);
	    }

	    /// <summary>
	    /// Adds the click point to each preview entity's Left and Top in place; Paste keeps those
	    /// positions. An entity whose shift throws is left out of the check.
	    /// </summary>
	    private bool CheckOverlayElementsToPaste(IList<DiagramEntityViewModel> selectedItems, double xclick, double yclick)
	    {
		    var selectedItemsWithElements = new List<DiagramEntityViewModel>();
		    for (int i = 0; i < selectedItems.Count; i++)
		    {
			    try
			    {
				    var entityViewModel = selectedItems[i];
				    entityViewModel.Left += xclick;
				    entityViewModel.Top += yclick;
				    selectedItemsWithElements.Add(entityViewModel);
			    }
			    catch
			    {
			    }
		    }

		    return CheckOverlayElements(selectedItemsWithElements);
	    }

	    /// <summary>
	    /// Only functional elements already in Items are obstacles. An item that is also in the
	    /// checked set is skipped, so a group moved together does not collide with itself. A checked
	    /// item that is not a functional element is skipped, and the rest are still checked.
	    /// </summary>
	    private bool CheckOverlayElements(IList<DiagramEntityViewModel> selectedItemsWithEl, bool isOutputMessageErr = true)
	    {
            // Для элементов всех типов (не связи)
            IList<DiagramEntityViewModel> diagramEntities = new List<DiagramEntityViewModel>();
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] is DiagramEntityViewModel entity)
                {
                    diagramEntities.Add(entity);
                }
            }

            foreach (var selectedItem in selectedItemsWithEl)
            {
                foreach (var item in diagramEntities)
                {
                    // Функциональные элементы
                    if (item is DiagramFunctionalElementViewModel diaItem)
                    {
                        // Для DiagramFunctionalElementViewModel
                        if (!(selectedItem is DiagramFunctionalElementViewModel selFunItem))
                        {
                            // Копейка упала , когда выбираешь связь , и проверяешь ее с др. связями
                            break;
                        }

                        // На сколько должен увеличиться выбранный для перемещения элемент (функциональный)
                        // данное значение необходимо, для связей разбросанных по всей рабочей плоскости.
                        int leftMarginForSelItem = ((selFunItem.NumberOfInputs != 0) ? 1 : 0) * (int)GridCellWidth;
                        int rightMarginForSelItem = ((selFunItem.NumberOfOutputs != 0) ? 1 : 0) * (int)GridCellWidth;

                        // На сколько должен увеличиться элемент , проверяемый на пересечение (функциональный)
                        // данное значение необходимо, для связей разбросанных по всей рабочей плоскости.
                        int leftMarginForItem = ((diaItem.NumberOfInputs != 0) ? 1 : 0) * (int)GridCellWidth;
                        int rightMarginForItem = ((diaItem.NumberOfOutputs != 0) ? 1 : 0) * (int)GridCellWidth;

                        // Vertically there is no margin, so edges that touch do not count as
                        // overlapping.
                        if (!((selectedItem.Top >= diaItem.Top + diaItem.Height)
                            || (selectedItem.Left - leftMarginForSelItem >= diaItem.Left + diaItem.Width + rightMarginForItem)
                            || (selectedItem.Top + selectedItem.Height <= diaItem.Top)
                            || (selectedItem.Left + selectedItem.Width + rightMarginForSelItem <= diaItem.Left - leftMarginForItem)))
                        {
                            bool isOverlayJustMyself = false;

                            foreach (var selItemCheckSelf in selectedItemsWithEl)
                            {
                                isOverlayJustMyself = isOverlayJustMyself || (diaItem.Id == selItemCheckSelf.Id);
                            }

                            if (!isOverlayJustMyself)
                            {
                                // Callers checking silently, such as the height-change check, get
                                // only the false result.
                                if (isOutputMessageErr)
                                {
                                    MessageBox.Show(
                                        "Невозможно расположить элементы друг над другом." +
                                        "\nВыберите другое место на рабочем поле.", "Предупреждение",
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
	    }
        /// <summary>
        /// Returns null when the element is missing or is not a functional element. Paste treats a
        /// null end as a reason to skip the connection.
        /// </summary>
        private ConnectorViewModel GetConnectorViewModel(Guid elementId, string connectorName)
        {
            ConnectorViewModel result = null;
            var element = GetItem(elementId) as DiagramFunctionalElementViewModel;
            if (element != null)
            {
                result = element.GetConnector(connectorName);
            }
            return result;
        }

        private void ExecuteCopySelectionToClipboardCommand(object parameter)
        {
            // Serializes only the selected items under a Root element.
            // PreparePastePreviewFromClipboard reads this format back.
            var xElementRoot = new XElement("Root", this.SelectedItems.Select(item => item.ToXElement()));

            Clipboard.Clear();
            Clipboard.SetData(DataFormats.Xaml, xElementRoot.ToString());
        }

        /// <summary>
        /// For each connection on the element, takes the element's current connector at the same
        /// index, as long as that index still exists. A connection whose index is now out of range
        /// keeps its old connector. Only connections that changed are updated and have their
        /// crossings marked again.
        /// </summary>
        private void UpdateFunctionalElementConnections(DiagramFunctionalElementViewModel element)
        {
            foreach (var connection in Connections)
            {
                bool isChanged = false;
                if (connection.IsConnectedToOutput(element) && connection.SourceConnector.Type == ConnectorViewModel.ConnectorType.Output &&
                    connection.SourceConnector.Index < element.NumberOfOutputs)
                {
                    connection.SourceConnector = element.Outputs[connection.SourceConnector.Index];
                    isChanged = true;
                }
                if (connection.IsConnectedToInput(element) && connection.SinkConnector.Type == ConnectorViewModel.ConnectorType.Input &&
                    connection.SinkConnector.Index < element.NumberOfInputs)
                {
                    connection.SinkConnector = element.Inputs[connection.SinkConnector.Index];
                    isChanged = true;
                }
                if (isChanged)
                {
                    connection.Update();
                    connection.MarkIntersections();
                }
            }
        }

        private void UpdateZIndex()
        {
            // Renumbers from 1 in current z-order. OrderBy is stable, so equal values keep their
            // order in Items.
            var itemsByZIndex = Items.OrderBy(item => item.ZIndex).ToList();
            int newIndex = 1;
            foreach (var item in itemsByZIndex)
            {
                item.ZIndex = newIndex++;
            }
        }

        /// <summary>
        /// Records a Properties step that holds only the old snapshots; Undo fills the New side. An
        /// empty list records nothing. Crossings are marked again, since moved items reroute their
        /// connections.
        /// </summary>
        private void CheckModification(List<XElement> list)
        {
            if (list.Count > 0)
            {
                var action = new DiagramActionUnit(DiagramActionType.Properties);
                foreach (var item in list)
                {
                    action.Old.Add(item);
                }
                FixAction(action);
                MarkIntersectionsOfConnections();
            }
        }
        #endregion

        #region Command handlers
        /// <summary>
        /// Connections and probes are selected too. The attribute editor is refreshed with a null
        /// target.
        /// </summary>
        private void ExecuteSelectAllItemsCommand(object parameter)
        {
            foreach (DiagramItemViewModelBase item in Items)
            {
                item.IsSelected = true;
            }

            ProjectEditorPage.UpdateItemAttributeEditor.Execute(null, null);
        }

        /// <summary>
        /// Detaches and removes every probe on the connection, recording each in action when one is
        /// given. The null action from RemoveConnectorConnections records nothing.
        /// </summary>
        private void RemoveAttachedProbes(DiagramConnectionViewModel connection, DiagramActionUnit action)
        {
            foreach (DiagramProbeViewModel probe in Probes.Where(probe => probe.Connection == connection).ToList())
            {
                action?.Old.Add(probe.ToXElement());
                probe.Detach();
                Items.Remove(probe);
            }
        }

        /// <summary>
        /// Removes the selection as one Delete step. The connections of selected functional
        /// elements go too, together with their probes, even when they are not selected themselves.
        /// </summary>
        private void ExecuteRemoveSelectedItemsCommand(object parameter)
        {
            bool areConnectionsModified = false;
            bool unregisterInternalSinkSignal = false;

            var action = new DiagramActionUnit(DiagramActionType.Delete);

	        // Make sure all selected functional elements get removed properly.
	        ICollection<DiagramFunctionalElementViewModel> selectedFunctionalElements = SelectedItems.OfType<DiagramFunctionalElementViewModel>().ToList();
	        foreach (DiagramFunctionalElementViewModel functionalElement in selectedFunctionalElements)
	        {
		        // Look for any connections that might involve the element to remove.
		        List<DiagramConnectionViewModel> connectedConnections = Connections.Where(item => item.IsConnectedTo(functionalElement)).ToList();
		        foreach (DiagramConnectionViewModel connection in connectedConnections)
		        {
			        // Connections are recorded before the elements they join. That is why DoAdd
			        // sorts by kind instead of trusting the list order.
			        action.Old.Add(connection.ToXElement());

			        RemoveAttachedProbes(connection, action);

			        Items.Remove(connection);
			        areConnectionsModified = true;
		        }
	        }

	        // ToList is needed because Items changes inside the loop. Each kind of item unlinks
	        // its cross-references before it disappears. A selected probe already removed with its
	        // connection is skipped, so it is recorded once.
	        foreach (DiagramItemViewModelBase item in SelectedItems.ToList())
            {
                if (!Items.Contains(item)) continue;
                action.Old.Add(item.ToXElement());
                Items.Remove(item);

                if (item is DiagramConnectionViewModel connection)
                {
                    RemoveAttachedProbes(connection, action);

                    areConnectionsModified = true;
                }
                else if (item is DiagramInternalSinkSignalViewModel internalSignal)
                {
                    (internalSignal.Attributes as InternalSinkSignal)?.DisassociateFromAllInputs();

	                unregisterInternalSinkSignal = true;
                }
                else if (item is DiagramInternalSourceSignalViewModel internalSourceSignal)
                {
                    InternalSourceSignal source = internalSourceSignal.Attributes as InternalSourceSignal;
                    source?.AssociatedOutput?.DisassociateFromInput(source);
                }
                else if (item is DiagramVariableViewModel variableSignal)
                {
                    (variableSignal.Attributes as Variable)?.DisassociateFromAllValues();
                }
                else if (item is DiagramVariableValueViewModel variableValue)
                {
                    VariableValue value = variableValue.Attributes as VariableValue;
                    value?.ReferencedVariable?.DisassociateFromValue(value);
                }
                else if (item is DiagramProbeViewModel probe)
                {
                    probe.Detach();
                }
            }
            // One step holds everything removed, so a single Undo brings it all back.
            FixAction(action);

            if (areConnectionsModified)
            {
                MarkIntersectionsOfConnections();
            }

	        if (unregisterInternalSinkSignal)
	        {
				// Renumbered only when an internal sink signal was removed, so the remaining ones
				// count from 1 without gaps.
				RenumberInternalSinkSignals();
			}

            UpdateUsageStatistics();
            Device.CheckAllSignals();

            ProjectEditorPage.UpdateItemAttributeEditor.Execute(null, null);
            HasUnsavedChanges = true;
        }

        private void ExecuteClearSelectionCommand(object parameter)
        {
            foreach (DiagramItemViewModelBase item in Items)
            {
                item.IsSelected = false;
            }

            ProjectEditorPage.UpdateItemAttributeEditor.Execute(null, null);
        }

        /// <summary>
        /// Clears Items without recording history and without unlinking signals or variables.
        /// </summary>
        private void ExecuteCreateNewDiagramCommand(object parameter)
        {
            Items.Clear();
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Discards the success flag; Paste calls the variant that returns it.
        /// </summary>
        private void ExecuteAddItemCommand(object parameter)
        {
            ExecuteAddItemCommandWithResult(parameter);
        }

	    /// <summary>
	    /// Runs the limit checks, registers signals, then adds the item. An internal source or sink
	    /// signal skips the functional element limit.
	    /// </summary>
	    private bool ExecuteAddItemCommandWithResult(object parameter)
	    {
            bool isSuccess = true;
		    if (parameter is DiagramFunctionalElementViewModel)
		    {
			    if (!(parameter is DiagramInternalSinkSignalViewModel) &&
			        !(parameter is DiagramInternalSourceSignalViewModel))
			    {
				    // Наличие функциональных блоков на свободном поле схемы (п.4.4.1.2 тфс).
				    if (GetCountOfReallyFunctionalElements() >= DeviceViewModel.MaxNumberOfFunctionalElementsPerDiagram ||
				        Device.GetCountOfReallyFunctionalElements() >= Device.MaxTotalNumberOfFunctionalElements)
				    {
					    MessageBox.Show("Превышено допустимое количество элементов в схеме", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
					    isSuccess = false;
				    }
			    }
		    }

		    if (isSuccess && (parameter is DiagramAnalogSinkSignalViewModel || 
			    parameter is DiagramBinarySinkSignalViewModel))
		    {
			    // Наличие внешних выходов на свободном поле схемы
			    if (Device.GetCountOfOutputSignals() >= Device.MaxNumberOfOutputSignals)
			    {
				    MessageBox.Show("Превышено допустимое количество выходных сигналов", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				    isSuccess = false;
			    }
		    }

		    if (isSuccess)
		    {
			    if (parameter is DiagramInternalSinkSignalViewModel internalSinkSignal)
			    {
				    var signal = (InternalSinkSignal) internalSinkSignal.Attributes;
				    // Count the number of diagrams where the signal will be serialized.
				    signal.NumberOfDiagram = this.Number;
				    // Count the number of inputs on all diagrams belonging to the project.
				    signal.NumberOfInternalOutput = 1;
				    if (InternalSinkSignals.Any())
				    {
					    // The new signal is not in Items yet, so the maximum covers only the
					    // existing ones: outputs 1, 2 and 5 give the new signal 6.
					    signal.NumberOfInternalOutput = InternalSinkSignals.Max(item => ((InternalSinkSignal) item.Attributes).NumberOfInternalOutput) + 1;
				    }
			    }
			    else if (parameter is DiagramSinkSignalViewModel sinkSignal)
			    {
				    // Вставка выходов в список устройства
				    isSuccess = Device.InitializeSinkSignal(sinkSignal);
			    }
		    }

			if (isSuccess)
            {
                // Вставка в схему
                if (parameter is DiagramItemViewModelBase item)
                {
                    // У всех элементов exept DiagramConnectionViewModel
                    if (CheckOverlayElementsToDrag(new List<DiagramItemViewModelBase> { item }, true))
                    {
                        item.Diagram = this;
                        item.DiagramItemPropertyChangingEvent += HandleDiagramItemPropertyChangingEvent;
                        Items.Add(item);
                        // Renumbering after each add keeps z-order values dense from 1.
                        UpdateZIndex();
                    }
                }

                HasUnsavedChanges = true;

                // Update the usage statistics
                UpdateUsageStatistics();
            }

            if (isSuccess)
            {
                // Runs only after a successful add, against the main window.
                ProjectEditorPage.AnewCheckAllSignals.Execute(null, Application.Current.MainWindow);
            }

            return isSuccess;
	    }

        #endregion

        #region Event handlers
        /// <summary>
        /// Returns true when no signal is invalid. Each signal other than sink signals and internal
        /// sources is invalid exactly when its ElementIndex is -1. Sink signals and internal
        /// sources keep the IsInvalid they already have, but it still counts.
        /// </summary>
        public bool CheckSignals()
        {
            bool hasInvalidSignal = false;

            foreach (DiagramSignalViewModel signal in Signals)
            {
                // В внутренних стоков и значения переменной в диаграмме нет индексов.
                if (!(signal is DiagramSinkSignalViewModel) && !(signal is DiagramInternalSourceSignalViewModel))
                {
                    signal.IsInvalid = ((Signal)signal.Attributes).ElementIndex == -1;
                }
                if (signal.IsInvalid)
                {
                    hasInvalidSignal = true;
                }
            }

            return !hasInvalidSignal;
        }

        /// <summary>
        /// The event comes before the change, so the snapshot holds the old state; Undo fills in
        /// the new one. This is why every programmatic restore detaches this handler first.
        /// </summary>
        private void HandleDiagramItemPropertyChangingEvent(object sender, DiagramItemPropertyChangingEventArgs e)
        {
            var action = new DiagramActionUnit(DiagramActionType.Properties);
            action.Old.Add((sender as DiagramItemViewModelBase).ToXElement());
            FixAction(action);
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Base for the diagram errors, each carrying the items concerned. Inside this class the
        /// bare name Exception means this type, so the catch in FromXElement handles only these
        /// errors. Update throws System.Exception by its full name.
        /// </summary>
        [Serializable]
        public abstract class Exception : System.Exception
        {
            /// <summary>
            /// The offending items, or null for errors that name no item, such as the limit and
            /// unknown-name errors.
            /// </summary>
            public List<DiagramItemViewModelBase> DiagramItems { get; private set; }
            protected Exception(string text, List<DiagramItemViewModelBase> diagramItems) : base(text)
            {
                DiagramItems = diagramItems;
            }
        }

        [Serializable]
        public class ElementsWithUnconnectedInputs : Exception
        {
            public ElementsWithUnconnectedInputs(List<DiagramItemViewModelBase> diagramItems)
                : base("Не подключены входы элемента", diagramItems)
            {
            }
        }

        [Serializable]
        public class ElementsWithUnconnectedOutputs : Exception
        {
            public ElementsWithUnconnectedOutputs(List<DiagramItemViewModelBase> diagramItems) 
                : base("Не подключены выходы элемента", diagramItems)
            {
            }
        }

        [Serializable]
        public class DisassociatedInternalInputs : Exception
        {
            public DisassociatedInternalInputs(List<DiagramItemViewModelBase> diagramItems)
                : base("Внутренний вход не связан с внутренним выходом", diagramItems)
            {
            }
        }

        [Serializable]
        public class DisassociatedInternalOutputs : Exception
        {
            public DisassociatedInternalOutputs(List<DiagramItemViewModelBase> diagramItems)
                : base("Внутренний выход не используется", diagramItems)
            {
            }
        }

        [Serializable]
        public class UnusedVariable : Exception
        {
            public UnusedVariable(List<DiagramItemViewModelBase> diagramItems)
                : base("Значение переменной не используется", diagramItems)
            {
            }
        }

        [Serializable]
        public class UndeclaredVariable : Exception
        {
            public UndeclaredVariable(List<DiagramItemViewModelBase> diagramItems)
                : base("Переменная не объявлена", diagramItems)
            {
            }
        }
        
        [Serializable]
        public class UnselectedDigitalInputs : Exception
        {
            public UnselectedDigitalInputs(List<DiagramItemViewModelBase> diagramItems)
                : base("Не выбран дискретный вход", diagramItems)
            {
            }
        }

        [Serializable]
        public class UnselectedAnalogInputs : Exception
        {
            public UnselectedAnalogInputs(List<DiagramItemViewModelBase> diagramItems)
                : base("Не выбран аналоговый вход", diagramItems)
            {
            }
        }

        [Serializable]
        public class UnselectedFirmwareOutputSignals : Exception
        {
            public UnselectedFirmwareOutputSignals(List<DiagramItemViewModelBase> diagramItems)
                : base("Не выбран выходной сигнал микропрограммы", diagramItems)
            {
            }
        }

        [Serializable]
        public class UnselectedButtonSignals : Exception
        {
            public UnselectedButtonSignals(List<DiagramItemViewModelBase> diagramItems)
                : base("Не выбрана кнопка", diagramItems)
            {
            }
        }

        [Serializable]
        public class UnknownSignals : Exception
        {
            public UnknownSignals(List<DiagramItemViewModelBase> diagramItems)
                : base("Используется сигнал, отсутствующий в файле конфигурации", diagramItems)
            {
            }
        }

        [Serializable]
        public class LoopFound : Exception
        {
            public LoopFound(List<DiagramItemViewModelBase> diagramItems)
                : base("Обратная связь в схеме", diagramItems)
            {
            }
        }

        [Serializable]
        public class UnsupportedFunctionalElement : Exception
        {
            public UnsupportedFunctionalElement(List<DiagramItemViewModelBase> diagramItems)
                : base("Функциональный блок не поддерживается", diagramItems)
            {
            }
        }

        /// <summary>
        /// The message includes the element name passed in, and no item list is attached.
        /// </summary>
        [Serializable]
        public class UnsupportedElementName : Exception
        {
            public UnsupportedElementName(string elementName)
                : base("В схеме используется неизвестный элемент: \"" + elementName + "\"", null)
            {
            }
        }

        /// <summary>
        /// Thrown by PreparePastePreviewFromClipboard when the clipboard holds more sink signals
        /// than the device has left.
        /// </summary>
        [Serializable]
        public class TooManyOutputSignals : Exception
        {
            public TooManyOutputSignals()
                : base("Превышено максимальное количество выходных сигналов", null)
            {
            }
        }

        /// <summary>
        /// Thrown by PreparePastePreviewFromClipboard when the clipboard's countable elements
        /// exceed what this diagram or the device has left.
        /// </summary>
        [Serializable]
        public class TooManyFunctionalElements : Exception
        {
            public TooManyFunctionalElements()
                : base("Превышено максимальное количество функциональных элементов", null)
            {
            }
        }

        #endregion

        #region Debug
        /// <summary>
        /// Backs the static GetNumberFunction delegate declared with the serialization members.
        /// </summary>
        private static int GetNumber(DiagramViewModel diagram)
        {
            return diagram.Number;
        }
        #endregion
    }
}
