/*
 * Abstract base for output signals, adding a used-outside-diagram flag, short and full names and a
 * config signal ID. The flag and names are saved to and read from XML attributes. The bytecode
 * record holds the base record, the first argument and the config ID, and the bytes this element
 * adds are logged at debug level.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Tumbleweed.ViewModels;

#nullable enable

namespace Tumbleweed.FunctionalElements
{
    internal abstract class SinkSignal
        : Signal
    {
        private const string FullNameXMLAttributeName = "FullName";
        private const string IsUsedXMLAttributeName = "IsUsed";
        /// <summary>
        /// A new signal counts as used outside the diagram until set otherwise.
        /// </summary>
        private bool isUsedOutsideDiagram = true;
        private string shortName = "";
        private string fullName = "";

        public bool IsUsedOutsideDiagram
        {
            get => isUsedOutsideDiagram;
            set
            {
                if (isUsedOutsideDiagram != value)
                {
                    DiagramEntity.NotifyPropertyChanging(nameof(IsUsedOutsideDiagram));
                    isUsedOutsideDiagram = value;
                    NotifyPropertyChanged(nameof(IsUsedOutsideDiagram));
                }
            }
        }

        public string ShortName
        {
            get => shortName;
            set
            {
                if (shortName != value)
                {
                    // The notification names for ShortName and FullName are the XML attribute
                    // constants, not nameof, so listeners must match on those strings.
                    DiagramEntity.NotifyPropertyChanging(ShortNameXMLAttributeName);
                    shortName = value;
                    NotifyPropertyChanged(ShortNameXMLAttributeName);
                }
            }
        }

        public string FullName
        {
            get => fullName;
            set
            {
                if (fullName != value)
                {
                    DiagramEntity.NotifyPropertyChanging(FullNameXMLAttributeName);
                    fullName = value;
                    NotifyPropertyChanged(FullNameXMLAttributeName);
                }
            }
        }

        /// <summary>
        /// The element index goes in the upper 16 bits and bit 0 marks an analog signal: index 5
        /// gives 0x50000 for a binary signal and 0x50001 for an analog one.
        /// </summary>
        public uint SignalIDForConfig => (uint)((ElementIndex << 16) | (this is AnalogSinkSignal ? 1 : 0));

        public SinkSignal(DiagramSinkSignalViewModel parent) :
            base(parent)
        { }

        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((SinkSignal)target).IsUsedOutsideDiagram = IsUsedOutsideDiagram;
        }

        public override XElement ToXElement(XElement xelement)
        {
            base.ToXElement(xelement);
            xelement.SetAttributeValue(IsUsedXMLAttributeName, IsUsedOutsideDiagram);
            xelement.SetAttributeValue(FullNameXMLAttributeName, FullName);
            xelement.SetAttributeValue(ShortNameXMLAttributeName, ShortName);
            // The signal ID attribute holds the plain element index, not SignalIDForConfig.
            xelement.SetAttributeValue(SignalIDXMLAttributeName, ElementIndex);
            return xelement;
        }

        public override void FromXElement(XElement xelement)
        {
            base.FromXElement(xelement);
            XAttribute? xAttr;
            xAttr = xelement.Attribute(IsUsedXMLAttributeName);
            if (xAttr != null)
            {
                // bool.Parse throws on text other than true or false; missing attributes keep the
                // current values.
                IsUsedOutsideDiagram = bool.Parse(xAttr.Value);
            }

            xAttr = xelement.Attribute(FullNameXMLAttributeName);
            if (xAttr != null)
            {
                FullName = xAttr.Value;
            }

            xAttr = xelement.Attribute(ShortNameXMLAttributeName);
            if (xAttr != null)
            {
                ShortName = xAttr.Value;
            }
        }

        public override void ToBytecode(Helpers.Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            // The start offset lets the debug log show only the bytes this element added.
            int startOffset = bytecode.Size;
            base.ToBytecode(bytecode, functionArguments);
            bytecode.Add(functionArguments[0]);
            bytecode.Add(SignalIDForConfig);

            Log.Logger.Debug(bytecode.ToString(startOffset, bytecode.Size - startOffset));
        }
    }
}
