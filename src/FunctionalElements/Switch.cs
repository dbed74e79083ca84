/*
 * Abstract base for switches tied to a binary setpoint by ID. Setting SetpointID looks the
 * setpoint up and, when it is found, copies its short and full names into Name and Notes. Any path
 * that sets the ID therefore also refreshes those names, including CopyTo, XML loading and the
 * ISetpoint methods. The switch type is saved too, but its setter sends no notifications.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Tumbleweed.FunctionalElements.SwitchTypes;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class Switch :
        FunctionalElement,
        ISetpoint
    {
        private const string SetpointIDAttributeName = "SetpointID";
        private const string SwitchTypeAttributeName = "SwitchType";
        private uint setpointID;
        private SwitchType switchType;
        public uint SetpointID
        {
            get => setpointID;
            set
            {
                if (setpointID != value)
                {
                    DiagramEntity.NotifyPropertyChanging(SetpointIDAttributeName);
                    setpointID = value;
                    NotifyPropertyChanged(SetpointIDAttributeName);

                    // When no setpoint has this ID, Name and Notes keep their current values.
                    SetpointViewModel? setpoint = SetpointCollectionViewModel.GetSetpointViewModelByID(value);
                    if (setpoint != null)
                    {
                        DiagramEntity.NotifyPropertyChanging(nameof(Name));
                        Name = setpoint.ShortName;
                        NotifyPropertyChanged(nameof(Name));
                        DiagramEntity.NotifyPropertyChanging(nameof(Notes));
                        Notes = setpoint.FullName;
                        NotifyPropertyChanged(nameof(Notes));
                    }
                }
            }
        }

        public SwitchType SwitchType
        {
            get => switchType;
            set => switchType = value;
        }

        protected Switch(DiagramSwitchViewModel parent) :
            base(parent)
        {
            setpointID = 0U;
            switchType = SwitchType.Unknown;
        }

        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((Switch)target).SetpointID = SetpointID;
            ((Switch)target).SwitchType = SwitchType;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            xelement.SetAttributeValue(SetpointIDAttributeName, SetpointID);
            xelement.SetAttributeValue(SwitchTypeAttributeName, SwitchType);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute? xAttr;
            xAttr = xelement.Attribute(SwitchTypeAttributeName);
            if (xAttr != null)
            {
                // The switch type is read before the setpoint ID. Because this runs after
                // base.FromXElement, a found setpoint's names replace any Name and Notes set
                // earlier. Enum.Parse and uint.Parse throw on unknown text.
                SwitchType = (SwitchType)Enum.Parse(typeof(SwitchType), xAttr.Value);
            }

            xAttr = xelement.Attribute(SetpointIDAttributeName);
            if (xAttr != null)
            {
                // If the loaded ID equals the current one, the setter does nothing and no names
                // are pulled.
                SetpointID = uint.Parse(xAttr.Value);
            }
        }

        uint ISetpoint.GetSetpointID() => setpointID;

        void ISetpoint.SetSetpointID(uint setpointID)
        {
            SetpointID = setpointID;
        }

        /// <summary>
        /// Switches always report a binary setpoint.
        /// </summary>
        public SetpointType GetSetpointType() => SetpointType.Binary;

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);

            // Two arguments and then a zero byte follow the base record.
            bytecode.Add(functionArguments[0]);
            bytecode.Add(functionArguments[1]);

            bytecode.Add((byte)0);
        }
    }
}
