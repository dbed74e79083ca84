/*
 * Keeps process-wide lists of the device's binary and analog input signals and of their group
 * names, which Initialize rebuilds from a Project. Lookups search both lists through
 * signalCollections, binary first, and return DefaultSignal when nothing matches rather than null.
 * A signal name may carry a group prefix before an @ delimiter, which the Signal constructor
 * splits off.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Tumbleweed.Models;

namespace Tumbleweed.ViewModels
{
    public static class SignalListViewModel
    {
        #region Public properties

        public static ObservableCollection<Signal> BinaryInputCollection { get; private set; } =
            new ObservableCollection<Signal>();

        public static ObservableCollection<Signal> AnalogInputCollection { get; private set; } =
            new ObservableCollection<Signal>();

        public static ObservableCollection<string> GroupNamesCollection { get; private set; } =
            new ObservableCollection<string>();

        /// <summary>
        /// Lookups return this object instead of null when nothing matches. Its index and ID are
        /// the Invalid constants.
        /// </summary>
        public static Signal DefaultSignal { get; private set; } = new Signal(Signal.InvalidElementIndex, typeof(object), DefaultSignalName, Signal.InvalidSignalID);

        public const string DefaultSignalName = "";

        #endregion

        #region Public methods

        public static Signal GetSignalByElementIndex(int elementIndex)
        {
            // Returns the first match across both lists; Initialize numbers element indexes with
            // one running counter, so an index it assigned belongs to only one signal.
            return signalCollections.SelectMany(element => element).FirstOrDefault(signal => signal.ElementIndex == elementIndex) ?? DefaultSignal;
        }

        public static Signal GetSignalByTypeAndID(int signalID, Type type)
        {
            // A signal matches only when both ID and SignalType agree; if several do, the first in
            // binary-then-analog order wins.
            return signalCollections.SelectMany(element => element).FirstOrDefault(signal => signal.SignalID == signalID && signal.SignalType == type) ?? DefaultSignal;
        }

        public static Signal GetSignalByTypeAndName(string name, Type type)
        {
            return signalCollections.SelectMany(element => element).FirstOrDefault(signal => signal.Name == name && signal.SignalType == type) ?? DefaultSignal;
        }

        /// <summary>
        /// Returns null for any type other than the two source-signal types.
        /// </summary>
        public static ObservableCollection<Signal> GetSignalCollectionByType(Type type)
        {
            ObservableCollection<Signal> collection = null;

            if (type == typeof(FunctionalElements.BinarySourceSignal))
            {
                collection = BinaryInputCollection;
            }
            else if (type == typeof(FunctionalElements.AnalogSourceSignal))
            {
                collection = AnalogInputCollection;
            }

            return collection;
        }

        #endregion

        #region Nested classes

        public class Signal
        {
            public const int InvalidElementIndex = -1;
            public const int InvalidSignalID = -1;
            public const char DelimiterCharacterInNames = '@';

            public int ElementIndex { get; private set; }
            public Type SignalType { get; private set; }
            public int SignalID { get; private set; }
            public string Name { get; private set; } = string.Empty;
            public string GroupName { get; private set; } = string.Empty;

            public Signal(int elementIndex, Type type, string name, int signalID)
            {
                int pos = name.IndexOf(DelimiterCharacterInNames);
                if(pos >= 0)
                {
                    if(pos < name.Length - 1)
                    {
                        Name = name.Substring(pos + 1);
                    }
                    GroupName = name.Substring(0, pos);
                }
                else
                {
                    Name = name;
                }

                ElementIndex = elementIndex;
                SignalType = type;
                SignalID = signalID;
            }
        }

        public class BinarySignal : Signal
        {
            public BinarySignal(int elementIndex, Type type, string name, int signalID) : base(elementIndex, type, name, signalID) { }
        }

        public class AnalogSignal : Signal
        {
            public AnalogSignal(int elementIndex, Type type, string name, int signalID) : base(elementIndex, type, name, signalID) { }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clears and refills both signal lists. signalCount runs on from the binary signals into
        /// the analog ones, so with 3 binary and 2 analog signals the analog ones get element
        /// indexes 3 and 4. GroupNamesCollection only gains names here, each at most once,
        /// including the empty group name of signals without a delimiter.
        /// </summary>
        internal static void Initialize(Project project)
        {
            int signalCount = 0;
            BinaryInputCollection.Clear();
            if(project.DeviceBinaryInputSignals != null)
            {
                foreach (var signal in project.DeviceBinaryInputSignals)
                {
                    var newSignal = new BinarySignal(signalCount, typeof(FunctionalElements.BinarySourceSignal), signal.Name, (int)signal.ID);
                    BinaryInputCollection.Add(newSignal);
                    if(!GroupNamesCollection.Contains(newSignal.GroupName))
                    {
                        GroupNamesCollection.Add(newSignal.GroupName);
                    }
                    signalCount++;
                    Log.Logger.Debug($"DeviceBIS: signalCount={signalCount},ID=0x{signal.ID:X8},Number={signal.Number},Name={signal.Name}");
                }
            }

            AnalogInputCollection.Clear();
            if(project.DeviceAnalogInputSignals != null)
            {
                foreach (var signal in project.DeviceAnalogInputSignals)
                {
                    var newSignal = new AnalogSignal(signalCount, typeof(FunctionalElements.AnalogSourceSignal), signal.Name, (int)signal.ID);
                    AnalogInputCollection.Add(newSignal);
                    if (!GroupNamesCollection.Contains(newSignal.GroupName))
                    {
                        GroupNamesCollection.Add(newSignal.GroupName);
                    }
                    signalCount++;
                    Log.Logger.Debug($"DeviceAIS: signalCount={signalCount},ID=0x{signal.ID:X8},Number={signal.Number},Name={signal.Name}");
                }
            }
        }

        /// <summary>
        /// Static fields initialize in textual order, so the array holds the same collection
        /// instances created above. Their setters are private and Initialize only clears and
        /// refills them, so lookups see the current contents.
        /// </summary>
        private static readonly ObservableCollection<Signal>[] signalCollections = new ObservableCollection<Signal>[]
        {
            BinaryInputCollection,
            AnalogInputCollection
        };

        #endregion
    }
}
