/*
 * Describes setpoints read from XML attributes and keeps two shared lists of them: every Key
 * element, and those Setting elements whose units mark them as time setpoints. SetpointViewModel
 * parses each attribute leniently, falling back to null, 0, false or InvalidSetpointID when an
 * attribute is missing or unparsable. SetpointCollectionViewModel.ReadFromXElement clears and
 * refills both static lists, so all instances share them and they hold the last file read.
 * GetSetpointViewModelByID searches both.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;

namespace Tumbleweed.ViewModels
{
    public class SetpointViewModel
    {
        /// <summary>
        /// Sentinel for a setpoint with no usable ID; it is the largest uint, so a parsed Id equals
        /// it only if the file holds that exact value.
        /// </summary>
        public const uint InvalidSetpointID = 0xFFFFFFFF;

        public const string FullNameAttribute = "FullName";
        public const string ShortNameAttribute = "ShortName";
        public const string SetpointIDAttribute = "Id";
        public const string IsUsedAttribute = "Use";
        public const string UnitsAttribute = "Units";
        public const string GroupRefAttribute = "GroupRef";
        public const string NAttribute = "N";
        /// <summary>
        /// Setpoint and group IDs share the attribute name Id.
        /// </summary>
        public const string GroupIDAttribute = "Id";
        public const string GroupShortNameAttribute = "ShortName";
        public const string GroupFullNameAttribute = "FullName";
        public const string GroupTTypeAttribute = "TType";

        public string ShortName { get; private set; }
        public string FullName { get; private set; }
        public string Units { get; private set; }
        public uint ID { get; private set; }
        public bool IsUsed { get; private set; }
        public string GroupName { get; private set; }
        public int N { get; private set; }

        public const string DefaultSetpointName = "";

        public SetpointViewModel()
        {
            ShortName = null;
            FullName = null;
            ID = InvalidSetpointID;
            IsUsed = false;
            // The default constructor gives an empty GroupName, while the XML constructor leaves
            // it null when GroupRef is missing.
            GroupName = string.Empty;
            N = 0;
            Units = null;
        }

        /// <summary>
        /// Creates setpoint from XML
        /// </summary>
        /// <param name="xelement">XML element for setpoint</param>
        public SetpointViewModel(XElement xelement)
        {
            ShortName = xelement.Attribute(ShortNameAttribute)?.Value;
            FullName = xelement.Attribute(FullNameAttribute)?.Value;
            // A missing or unparsable Id becomes InvalidSetpointID.
            ID = uint.TryParse(xelement.Attribute(SetpointIDAttribute)?.Value, out uint id) ? id : InvalidSetpointID;
            // Only a value parsing to exactly 1 counts: "1" gives true, while "0", "2", "true" or
            // a missing attribute give false.
            IsUsed = int.TryParse(xelement.Attribute(IsUsedAttribute)?.Value, out int isUsed) && isUsed == 1;
            GroupName = xelement.Attribute(GroupRefAttribute)?.Value;
            // N falls back to 0 on a missing or non-integer attribute.
            N = int.TryParse(xelement.Attribute(NAttribute)?.Value, out int n) ? n : 0;
            Units = xelement.Attribute(UnitsAttribute)?.Value;
        }

        public SetpointViewModel(int elementIndex, string shortName, string fullName, uint id, bool isUsed, string groupName, int n, string units)
        {
            ShortName = shortName;
            FullName = fullName;
            ID = id;
            IsUsed = isUsed;
            GroupName = groupName;
            N = n;
            Units = units;
        }

        /// <summary>
        /// Determines, whether the section is time setpoint
        /// </summary>
        /// <returns>Whether element is a time setpoint</returns>
        public bool IsTimeSetpoint()
        {
            // String == compares ordinally, so Units must match the literal exactly, in case and
            // without surrounding spaces; a null Units gives false.
            return Units != null && Units == "с";
        }
    }

    internal sealed class SetpointCollectionViewModel
    {
        public const string BinarySetpointElement = "Key";
        public const string NonBinarySetpointElement = "Setting";
        public const string GroupsElement = "SettingGroup";

        /// <summary>
        /// Static, so every SetpointCollectionViewModel instance reads and writes the same two
        /// lists; the static constructor creates them before first use.
        /// </summary>
        public static ObservableCollection<SetpointViewModel> BinarySetpointCollection { get; private set; }
        public static ObservableCollection<SetpointViewModel> TimeSetpointCollection { get; private set; }

        static SetpointCollectionViewModel()
        {
            BinarySetpointCollection = new ObservableCollection<SetpointViewModel>();
            TimeSetpointCollection = new ObservableCollection<SetpointViewModel>();
        }

        public SetpointCollectionViewModel()
        {
        }

        public static SetpointViewModel GetSetpointViewModelByID(uint id)
        {
            // Binary setpoints are searched before time setpoints and the first ID match wins, so
            // a duplicate ID resolves to the binary entry; no match returns null. Looking up
            // InvalidSetpointID returns the first setpoint whose Id was missing or unparsable.
            return new[] { BinarySetpointCollection, TimeSetpointCollection }.SelectMany(element => element).FirstOrDefault(
                setpoint => setpoint.ID == id);
        }

        /// <summary>
        /// Reads the setpoint information from the initialization file, including binary and time setpoints 
        /// </summary>
        /// <param name="xelement">Initialization file</param>
        public void ReadFromXElement(XElement xelement)
        {
            // Each reader clears its own list first, so calling this again replaces the contents
            // rather than appending.
            ReadBinarySetpoints(xelement);
            ReadTimeSetpoints(xelement);
        }

        #region Private methods

        /// <summary>
        /// Reads setpoint information from the initialization file
        /// </summary>
        /// <param name="xelement">Initialization file</param>
        private void ReadBinarySetpoints(XContainer xelement)
        {
            BinarySetpointCollection.Clear();
            // Descendants finds Key elements at any depth in document order, not only direct
            // children.
            foreach (XElement xSetpoint in xelement.Descendants(BinarySetpointElement))
            {
                BinarySetpointCollection.Add(new SetpointViewModel(xSetpoint));
            }
        }

        /// <summary>
        /// Reads time setpoint information from the initialization file
        /// </summary>
        /// <param name="xelement">Initialization file</param>
        private void ReadTimeSetpoints(XContainer xelement)
        {
            TimeSetpointCollection.Clear();
            foreach (XElement xSetpoint in xelement.Descendants(NonBinarySetpointElement))
            {
                SetpointViewModel setpoint = new SetpointViewModel(xSetpoint);
                // Setting elements that are not time setpoints are parsed and then dropped.
                if (setpoint.IsTimeSetpoint())
                {
                    TimeSetpointCollection.Add(setpoint);
                }
            }
        }
        #endregion // Private methods
    }
}
