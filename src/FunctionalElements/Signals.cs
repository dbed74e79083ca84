/*
 * Defines the input and output markers of a subsystem's inner diagram, each holding a port number
 * alongside the base signal's data. A new marker gets a default name and an element index of zero,
 * and its diagram entity is flagged invalid. The port number follows the base class through
 * copying and through XML saving and loading, where it is stored as an integer attribute. Neither
 * marker maps to a bytecode function.
 */
using System.Xml.Linq;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Источник сигнала
    /// </summary>
    internal sealed class SubsystemSourceSignal : SourceSignal
    {
        public const string DefaultName = "Вход";

        public static string TypeNameForLibrary => "Вход подсистемы";

        public static string TypeNameForPropertiesDialogTitle => TypeNameForLibrary;
                
        /// <summary>
        /// Номер входа системы
        /// </summary>
        public const string AttributeNameForNumberOfInput = "InputNo";

        /// <summary>
        /// Defaults to 0 and is kept unless a copy or a loaded attribute sets another value.
        /// </summary>
        int numberOfInput = 0;
        /// <summary>
        /// Номер входа системы
        /// </summary>
        public int NumberOfInput
        {
            get => numberOfInput;
            set
            {
                if (numberOfInput != value)
                {
                    numberOfInput = value;
                    NotifyPropertyChanged(nameof(NumberOfInput));
                }
            }
        }

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.None;

        public SubsystemSourceSignal(DiagramSubsystemSourceSignalViewModel parent) : base(parent)
        {
            Name = DefaultName;
            DiagramEntity.IsInvalid = true;
            ElementIndex = 0;
        }

        /// <summary>
        /// target must be a SubsystemSourceSignal, or the cast throws InvalidCastException after the
        /// base copy has already run.
        /// </summary>
        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((SubsystemSourceSignal)target).NumberOfInput = numberOfInput;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            // Runs after the base attributes are written, so this value replaces any InputNo
            // already on the element; for NumberOfInput 3 the element gets InputNo="3".
            xelement.SetAttributeValue(AttributeNameForNumberOfInput, numberOfInput);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            // A missing InputNo attribute leaves the current number unchanged (0 on a fresh
            // marker). A value that is not an integer makes int.Parse throw FormatException after
            // the base data has already been loaded.
            if (xelement.Attribute(AttributeNameForNumberOfInput) is XAttribute attribute)
            {
                NumberOfInput = int.Parse(attribute.Value);
            }
        }
    }

    /// <summary>
    /// Приемник сигнала
    /// </summary>
    internal sealed class SubsystemSinkSignal : SinkSignal
    {
        public const string DefaultName = "Выход";

        public static string TypeNameForLibrary => "Выход подсистемы";

        public static string TypeNameForPropertiesDialogTitle => TypeNameForLibrary;

        /// <summary>
        /// Номер выхода подсистемы
        /// </summary>
        public const string AttributeNameForNumberOfOutput = "OutputNo";

        /// <summary>
        /// Same rules as the input number: defaults to 0, is copied by CopyTo, and is saved and
        /// loaded as the OutputNo attribute.
        /// </summary>
        int numberOfOutput = 0;
        /// <summary>
        /// Номер выхода подсистемы
        /// </summary>
        public int NumberOfOutput
        {
            get => numberOfOutput;
            set
            {
                if (numberOfOutput != value)
                {
                    numberOfOutput = value;
                    NotifyPropertyChanged(nameof(NumberOfOutput));
                }
            }
        }

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.None;

        public SubsystemSinkSignal(DiagramSubsystemSinkSignalViewModel parent) : base(parent)
        {
            Name = DefaultName;
            DiagramEntity.IsInvalid = true;
            ElementIndex = 0;
        }

        /// <summary>
        /// target must be a SubsystemSinkSignal, or the cast throws after the base copy has run.
        /// </summary>
        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((SubsystemSinkSignal)target).NumberOfOutput = numberOfOutput;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            xelement.SetAttributeValue(AttributeNameForNumberOfOutput, numberOfOutput);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            // An absent OutputNo keeps the current value. Non-integer text throws from int.Parse
            // after the base load, and a different number raises a change notification through the
            // setter.
            if (xelement.Attribute(AttributeNameForNumberOfOutput) is XAttribute attribute)
            {
                NumberOfOutput = int.Parse(attribute.Value);
            }
        }
    }
}
