using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using Tumbleweed.Helpers;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Base view model for function blocks on a diagram: owns the input and output connector lists,
    /// keeps Height in step with their count, and declares the per-element hooks used when
    /// simulating from the bytecode.
    /// </summary>
    abstract class DiagramFunctionalElementViewModel : DiagramEntityViewModel
    {
        #region //Constructors

        protected DiagramFunctionalElementViewModel(DiagramViewModel parentDiagram) : base(parentDiagram)
        {
            // The brush comes from the application resources, so Application.Current must exist
            // and hold this key, or construction throws.
            Fill = (Brush)Application.Current.Resources["TumbleweedNormalFunctionalElementBackgroundBrush"];
            Width = 50;
        }

        #endregion    //Constructors


        #region //Framework

        public double TextBoxHeight
        {
            get { return this.textBoxHeight; }
            set
            {
                if (this.textBoxHeight != value)
                {
                    this.textBoxHeight = value;
                    NotifyPropertyChanged("TextBoxHeight");
                }
            }
        }

        public Brush Fill
        {
            get { return this.fill; }
            set
            {
                // Compares with Equals on the stored brush, so the field must never be null; it
                // starts as a new SolidColorBrush.
                if (!this.fill.Equals(value))
                {
                    this.fill = value;
                    NotifyPropertyChanged("Fill");
                }
            }
        }

        public double StrokeThickness
        {
            get { return this.strokeThickness; }
            set
            {
                if (this.strokeThickness != value)
                {
                    this.strokeThickness = value;
                    NotifyPropertyChanged("StrokeThickness");
                }
            }
        }

        public double ImageFontSize
        {
            get { return this.imageFontSize; }
            set
            {
                if (this.imageFontSize != value)
                {
                    this.imageFontSize = value;
                    NotifyPropertyChanged("ImageFontSize");
                }
            }
        }

        public double FontSize
        {
            get { return this.fontSize; }
            set
            {
                if (this.fontSize != value)
                {
                    this.fontSize = value;
                    NotifyPropertyChanged("FontSize");
                }
            }
        }

        public FontFamily ImageFontFamily
        {
            get { return this.imageFontFamily; }
            set
            {
                // The field starts non-null, so assigning null here still raises a change, and any
                // later set then throws on the null field.
                if (!this.imageFontFamily.Equals(value))
                {
                    this.imageFontFamily = value;
                    NotifyPropertyChanged("ImageFontFamily");
                }
            }
        }

        public FontFamily FontFamily
        {
            get { return this.fontFamily; }
            set
            {
                if (!this.fontFamily.Equals(value))
                {
                    this.fontFamily = value;
                    NotifyPropertyChanged("FontFamily");
                }
            }
        }

        public Visibility NameVisibility
        {
            get { return this.nameVisibility; }
            set
            {
                if (this.nameVisibility != value)
                {
                    this.nameVisibility = value;
                    NotifyPropertyChanged("NameVisibility");
                }
            }
        }

        /// <summary>
        /// Derived from Inputs.Count, so there is no backing field; setting it adds or removes
        /// trailing connectors and recalculates Height.
        /// </summary>
        public int NumberOfInputs
        {
            get { return Inputs.Count; }
            set
            {
                if (Inputs.Count != value)
                {
                    // Changing is raised before the list is modified, so listeners can capture the
                    // old state before connectors and connections go away.
                    NotifyPropertyChanging("NumberOfInputs");
                    UpdateConnectorList(ConnectorViewModel.ConnectorType.Input, value);
                    // Height follows the larger of the two connector counts, so it is recalculated
                    // whenever either count changes.
                    Height = CalculateHeight();
                    NotifyPropertyChanged("NumberOfInputs");
                }
            }
        }

        public int NumberOfOutputs
        {
            get { return Outputs.Count; }
            set
            {
                if (Outputs.Count != value)
                {
                    NotifyPropertyChanging("NumberOfOutputs");
                    UpdateConnectorList(ConnectorViewModel.ConnectorType.Output, value);
                    Height = CalculateHeight();
                    NotifyPropertyChanged("NumberOfOutputs");
                }
            }
        }

        public ObservableCollection<ConnectorViewModel> Inputs { get; } = new ObservableCollection<ConnectorViewModel>();
        public ObservableCollection<ConnectorViewModel> Outputs { get; } = new ObservableCollection<ConnectorViewModel>();
        public ICommand IncrementInputsCommand { get; } = new IncrementInputsButtonCommand();
        public ICommand RemoveConnectorCommand { get; } = new RemoveConnectorButtonCommand();

        private double textBoxHeight = 20;
        private Brush fill = new SolidColorBrush();
        private double strokeThickness = 1;
        private double imageFontSize = 14;
        private double fontSize = 11;
        private FontFamily imageFontFamily = new FontFamily("Segoe UI Light");
        private FontFamily fontFamily = new FontFamily("Segoe UI Light");
        private Visibility nameVisibility;

        //For restricting the upper levels of inputs number (which can be inreased manually): it goes from top level (for example QR) to basic level of element inputs (for example 2 for &)
        protected int MaxNumberOfInputs = 2;
        /// <summary>
        /// Lower bound for RemoveConnector; inputs are never removed below this count through that
        /// path.
        /// </summary>
        protected int MinNumberOfInputs = 2;

        #endregion    //Framework


        #region //Public methods

        /// <summary>
        /// Performs functional element execution
        /// </summary>
        /// <param name="bytecode"> Function's output value for bytecode may occupy more than 1 byte  </param> 
        /// <param name="offset"> Offset of functional element's area in the bytecode  </param> 
        /// <param name="cycleDurationMs"> Duration of 1 common calc cycle in milliseconds  </param> 
        /// <returns> Offset of the next functional element's area in the bytecode </returns> 
        public abstract int Execute(Bytecode bytecode, int offset, int cycleDurationMs);

        /// <summary>
        /// Gets the value of the element's output.
        /// </summary>
        /// <param name="outputIndex">Output zero-based index</param> 
        /// <param name="bytecode">Bytecode for the device</param> 
        /// <param name="offset">Offset of functional element's area in the bytecode</param> 
        /// <returns>String representation of the output value</returns>
        public abstract string GetOutputValue(Bytecode bytecode, int offset, int outputIndex);

        /// <summary>
        /// Sets state of element's outputs from the byte array
        /// </summary>
        /// <param name="bytes">Byte array with the output values of the device</param> 
        /// <param name="offset">Offset of functional element's area in the byte array</param> 
        /// <returns>Offset of the next functional element's area in the bytes</returns>
        public abstract int SetOutputStates(byte[] bytes, int offset);

        /// <summary>
        /// Determines the type of the connector.
        /// </summary>
        /// <param name="type">Connector type</param> 
        /// <param name="index">Connector's zero-based index</param> 
        /// <returns>Data type of the value</returns>
        public abstract FunctionalElement.DataType GetConnectorDataType(ConnectorViewModel.ConnectorType type, int index);

        /// <summary>
        /// Vertical distance from the element's top to the first input connector; 12.5 is half the
        /// 25-unit row used by CalculateHeight.
        /// </summary>
        public virtual double InputConnectorOffset => 12.5;

        public virtual double OutputConnectorOffset => 12.5;

        /// <summary>
        /// Removes connector by index
        /// </summary>
        /// <param name="connector"> Output instance </param>
        public virtual void RemoveConnector(ConnectorViewModel connector)
        {
            string propName = null;

            // Inputs.Count > MIN_NUMBER_OF_INPUTS constraint stops from turning label with 1+ inputs into a label with only 1 input.
            if (connector.Type == ConnectorViewModel.ConnectorType.Input)
            {
                if (NumberOfInputs > this.MinNumberOfInputs)
                {
                    propName = "NumberOfInputs";
                    NotifyPropertyChanging(propName);
                    // connector.Index must equal the connector's position in the list, or the
                    // wrong connector is removed.
                    Inputs.RemoveAt(connector.Index);

                    // Updating other connectors' index properties
                    for (int i = connector.Index; i < Inputs.Count; i++)
                    {
                        Inputs[i].Index--;
                    }
                }
            }
            // Outputs.Count > 1 constraint stops from turning sink element into a label.
            else if (connector.Type == ConnectorViewModel.ConnectorType.Output && NumberOfOutputs > 1)
            {
                propName = "NumberOfOutputs";
                NotifyPropertyChanging(propName);
                Outputs.RemoveAt(connector.Index);

                for (int i = connector.Index; i < Outputs.Count; i++)
                {
                    Outputs[i].Index--;
                }
            }

            // If the inputs / outputs were removed from the functional element.
            if (propName != null)
            {
                Diagram.RemoveConnectorConnections(connector);
                Height = CalculateHeight();
                NotifyPropertyChanged(propName);
            }
        }

        public void SetStateOfOutput(ConnectorViewModel output, string state)
        {
            // The first value is taken from the output's parent, while FunctionID is taken from
            // this element.
            Log.Logger.Debug($"{nameof(SetStateOfOutput)}(): IndexForBytecode={((FunctionalElement)output.ParentElement.Attributes).IndexForBytecode}, " +
                $"{((FunctionalElement)Attributes).FunctionID}, index={output.Index}, {output.DataType}, state={state}");
            
            output.State = state;

            // Finding connected inputs of other functional elements
            var connections = Diagram.Device.Connections.Where(conn => conn.SourceConnector == output);
            foreach (var conn in connections)
            {
                conn.SinkConnector.ParentElement.SetStateOfInput(conn.SinkConnector, output);
            }
        }

        public virtual void SetStateOfInput(ConnectorViewModel input, ConnectorViewModel connectedOutput)
        {
            // The input also takes on the output's data type, so the next step reads the value in
            // the right format.
            input.State = connectedOutput.State;
            input.DataType = connectedOutput.DataType;
            Log.Logger.Debug($"{nameof(SetStateOfInput)}(): IndexForBytecode={((FunctionalElement)input.ParentElement.Attributes).IndexForBytecode}, " +
                $"{((FunctionalElement)Attributes).FunctionID}, index={input.Index}, {input.DataType}, state={input.State}");
        }

        public ConnectorViewModel GetConnector(string connectorName)
        {
            ConnectorViewModel result = null;
            if (ConnectorViewModel.TryParse(connectorName, out ConnectorViewModel.ConnectorType connType, out int connIndex))
            {
                result = GetConnector(connType, connIndex);
            }
            return result;
        }

        public ConnectorViewModel GetConnector(ConnectorViewModel.ConnectorType type, int index)
        {
            ConnectorViewModel result = null;
            if (type == ConnectorViewModel.ConnectorType.Input)
            {
                // Only the upper bound is checked; a negative index would throw on the collection
                // indexer rather than return null.
                if (index < Inputs.Count)
                {
                    result = Inputs[index];
                }
            }
            else if (type == ConnectorViewModel.ConnectorType.Output)
            {
                if (index < Outputs.Count)
                {
                    result = Outputs[index];
                }
            }

            return result;
        }

        /// <summary>
        /// Defines whether the element can be connected to the particular device
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <param name="deviceSubtype">Device subtype</param>
        /// <param name="deviceSoftwareVersion">Device software version</param>
        /// <returns>Whether the element is supported by the device or not</returns>
        public virtual bool IsSupported(DeviceViewModel.DeviceType deviceType, DeviceViewModel.DeviceSubtype deviceSubtype, 
            DeviceViewModel.SoftwareVersion deviceSoftwareVersion)
        { 
            return true;
        }


        /// <summary>
        /// Defines whether the element is a source - instant in the bytecode number 0,
        /// which generates value only using its attributes
        /// </summary>
        /// <returns>Whether the element is a source or not</returns>
        public virtual bool IsSource()
        {
            return NumberOfInputs == 0;
        }

        /// <summary>
        /// Defines whether the element is a sink - instance in the bytecode which doesn't generate output value
        /// </summary>
        /// <returns>Whether the element is a sink or not</returns>
        public virtual bool IsSink()
        {
            return NumberOfOutputs == 0;
        }

        #endregion   // Public methods



        #region //Protected methods

        /// <summary>
        /// Reads one output value from the device bytes according to the output's DataType and
        /// returns the offset just past it. Real and Integer take 4 bytes, Boolean takes 1; for
        /// example, a Real at offset 10 returns 14.
        /// </summary>
        protected int SetStateOfOutput(ConnectorViewModel output, byte[] bytes, int offset)
        {
            // For any other data type the state becomes an empty string and the offset does not
            // move.
            string value = string.Empty;
            switch (output.DataType)
            {
                case FunctionalElement.DataType.Real:
                    value = BitConverter.ToSingle(bytes, offset).ToString("F3");
                    offset += 4;
                    break;

                case FunctionalElement.DataType.Integer:
                    value = BitConverter.ToInt32(bytes, offset).ToString();
                    offset += 4;
                    break;

                case FunctionalElement.DataType.Boolean:
                    value = BitConverter.ToBoolean(bytes, offset) ? "1" : "0";
                    offset += 1;
                    break;
            }
            SetStateOfOutput(output, value);

            return offset;
        }

        /// <summary>
        /// Sets the output data type by using bytes
        /// </summary>
        /// <param name="output">Output to be set</param>
        /// <param name="bytes">Byte array with data types</param>
        /// <param name="offset">Offset of data type in the bytes array</param>
        /// <returns>Offset for the next value</returns>
        protected int SetDataTypeOfOutput(ConnectorViewModel output, byte[] bytes, int offset)
        {
            // Values not listed leave DataType unchanged, but the offset still moves past the 1
            // byte either way.
            switch (bytes[offset])
            {
                case 0:     // Int
                    output.DataType = FunctionalElement.DataType.Integer;
                    break;

                case 1:     // Float
                    output.DataType = FunctionalElement.DataType.Real;
                    break;

                case 2:     // Bool
                    output.DataType = FunctionalElement.DataType.Boolean;
                    break;
            }

            // For data type
            offset += 1;

            return offset;
        }

        /// <summary>
        /// Calculates height of the element
        /// </summary>
        /// <returns>Calculated height of the element</returns>
        protected virtual double CalculateHeight()
        {
            // Each connector row is 25 units, for example 3 inputs and 1 output give a height of
            // 75.
            return Math.Max(NumberOfInputs, NumberOfOutputs) * 25;
        }

        protected override XElement ToXElement(XElement xelement)
        {
            // Attributes write their XML attributes first, then the base class adds position and
            // parent data to the same element.
            Attributes.ToXElement(xelement);
            return base.ToXElement(xelement);
        }

        protected override string MakeFullTypeName(string typeName)
        {
            // Function blocks resolve their attribute classes in Tumbleweed.FunctionalElements by
            // type name, with no suffix, unlike the base class.
            return $"Tumbleweed.FunctionalElements.{typeName}";
        }

        /// <summary>
        /// Reads a function argument at offset (advancing the ref offset past it), finds the
        /// element and output it refers to, and returns that output's current value as text.
        /// </summary>
        protected string GetInputValue(Bytecode bytecode, ref int offset)
        {
            FunctionalElement.FunctionArgument arg = bytecode.ToFunctionArgument(ref offset);
            int connectedElementOffset = bytecode.GetFunctionalElementOffset(arg.ElementIndexForBytecode);
            DiagramFunctionalElementViewModel connectedElement = Diagram.Device.GetFunctionalElement(arg.ElementIndexForBytecode);
            return connectedElement.GetOutputValue(bytecode, connectedElementOffset, arg.OutputIndex);
        }
        #endregion //Protected methods

        #region //Private methods

        private void UpdateConnectorList(ConnectorViewModel.ConnectorType itemType, int newItemCount)
        {
            // Item is a connector, determining if it should be added or removed
            IList<ConnectorViewModel> collection = itemType == ConnectorViewModel.ConnectorType.Input ? Inputs : Outputs;

            // removing from the list
            while (collection.Count > newItemCount)
            {
                // Connections are removed before the connector itself, so no connection is left
                // pointing at a connector that is gone.
                Diagram.RemoveConnectorConnections(collection.Last());
                collection.RemoveAt(collection.Count - 1);
            }
            // adding to the list
            while (collection.Count < newItemCount)
            {
                // New connectors take the current Count as their Index, which keeps Index equal to
                // their list position.
                collection.Add(new ConnectorViewModel(this, itemType,
                    itemType == ConnectorViewModel.ConnectorType.Input ? ConnectorViewModel.ConnectorOrientation.Left : ConnectorViewModel.ConnectorOrientation.Right,
                    GetConnectorDataType(itemType, collection.Count), collection.Count));
            }
        }


        #endregion    //Private methods


        #region //Private types

        private class IncrementInputsButtonCommand : ICommand
        {
            public bool CanExecute(object parameter)
            {
                // Only checks for a non-null parameter; the upper bound is enforced inside
                // Execute.
                return parameter != null;
            }

            public event EventHandler CanExecuteChanged
            {
                add => CommandManager.RequerySuggested += value;
                remove => CommandManager.RequerySuggested -= value;
            }

            public void Execute(object parameter)
            {
                DiagramFunctionalElementViewModel element = parameter as DiagramFunctionalElementViewModel;
                if (element != null)
                {
                    // Increments never go past MaxNumberOfInputs; at the limit the command does
                    // nothing.
                    if (element.NumberOfInputs < element.MaxNumberOfInputs)
                    {
                        element.NumberOfInputs++;
                    }
                }
            }
        }

        private class RemoveConnectorButtonCommand : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return parameter != null;
            }

            public event EventHandler CanExecuteChanged
            {
                add => CommandManager.RequerySuggested += value;
                remove => CommandManager.RequerySuggested -= value;
            }

            public void Execute(object parameter)
            {
                ConnectorViewModel connector = parameter as ConnectorViewModel;

                if (connector != null)
                {
                    connector.ParentElement.RemoveConnector(connector);
                }
            }
        }
        #endregion    //Private types
    }
}
