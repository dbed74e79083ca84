/*
 * Models a block holding two time points, a start and an end, as notifying TimeSpan properties
 * that CopyTo clones and XML stores as attributes. After the common header from FunctionalElement,
 * ToBytecode appends each point as hours, minutes and seconds bytes plus a milliseconds short, and
 * then one false byte for the output. ToXElement writes TimeSpan.ToString text, and FromXElement
 * reads it back with TimeSpan.Parse.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class AlarmClock : FunctionalElement
    {
        /// <summary>
        /// Both points start at zero, and the constructor sets them to zero again. Days of a
        /// TimeSpan are never emitted, so 1.02:00:00 goes into bytecode as hour 2.
        /// </summary>
        private TimeSpan startTimePoint;
        private TimeSpan endTimePoint;

        public static string TypeNameForLibrary => @"Будильник";
        public static string TypeNameForPropertiesDialogTitle => @"Будильник";
        public static string HelpTopic => @"budilnik.htm";
                
        public override FunctionID FunctionID => FunctionID.AlarmClock;

        public TimeSpan StartTimePoint
        {
            get
            {
                return startTimePoint;
            }
            set
            {
                if (value != startTimePoint)
                {
                    // The entity is told of the coming change before the field is written, and the
                    // changed notification follows. Assigning an equal value raises neither.
                    DiagramEntity.NotifyPropertyChanging("StartTimePoint");
                    startTimePoint = value;
                    NotifyPropertyChanged("StartTimePoint");
                }
            }
        }

        public TimeSpan EndTimePoint
        {
            get
            {
                return endTimePoint;
            }
            set
            {
                if (value != endTimePoint)
                {
                    DiagramEntity.NotifyPropertyChanging("EndTimePoint");
                    endTimePoint = value;
                    NotifyPropertyChanged("EndTimePoint");
                }
            }
        }

        public AlarmClock(DiagramAlarmClockViewModel parent) : base(parent)
        {
            startTimePoint = new TimeSpan(0);
            endTimePoint = new TimeSpan(0);
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // Each component fits its cast: Hours run 0-23, Minutes and Seconds 0-59, and
            // Milliseconds 0-999. For example, 07:30:15.250 becomes the bytes 7, 30 and 15 and the
            // short 250.
            bytecode.Add((byte)startTimePoint.Hours);
            bytecode.Add((byte)startTimePoint.Minutes);
            bytecode.Add((byte)startTimePoint.Seconds);
            bytecode.Add((short)startTimePoint.Milliseconds);
            bytecode.Add((byte)endTimePoint.Hours);
            bytecode.Add((byte)endTimePoint.Minutes);
            bytecode.Add((byte)endTimePoint.Seconds);
            bytecode.Add((short)endTimePoint.Milliseconds);
            bytecode.AddAsByte(false); // Выход
        }

        #region XML Сериализация
        private static readonly string StartTimePointAttributeName = "StartTimePoint";
        private static readonly string EndTimePointAttributeName = "EndTimePoint";

        public override void CopyTo(FunctionalElement target)
        {
            // TimeSpan is a value type, so the target receives its own copies of both points, set
            // through its notifying setters.
            base.CopyTo(target);
            ((AlarmClock)target).StartTimePoint = new TimeSpan(this.StartTimePoint.Ticks);
            ((AlarmClock)target).EndTimePoint = new TimeSpan(this.EndTimePoint.Ticks);
        }

        public override XElement ToXElement(XElement xelement)
        {
            xelement = base.ToXElement(xelement);

            xelement.SetAttributeValue(StartTimePointAttributeName, startTimePoint.ToString());
            xelement.SetAttributeValue(EndTimePointAttributeName, endTimePoint.ToString());

            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute attribute = xelement.Attribute(StartTimePointAttributeName);

            if (attribute != null)
            {
                // The value is assigned through the property so that notifications fire. A missing
                // attribute keeps the current value, and text that Parse can't read throws
                // FormatException or OverflowException.
                StartTimePoint = TimeSpan.Parse(attribute.Value);
            }

            attribute = xelement.Attribute(EndTimePointAttributeName);

            if (attribute != null)
            {
                EndTimePoint = TimeSpan.Parse(attribute.Value);
            }
        }
        #endregion

    }
}
