/*
 * Builds tooltip text for an internal sink signal, listing the diagrams whose source signals use
 * it. The multi-binding supplies the list of connected sources first and the sink signal second.
 * The list is copied and sorted by diagram number, and then each diagram is named once. Conversion
 * back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.Converters {
    [ValueConversion(typeof(List<InternalSourceSignal>), typeof(string))]
    class ConnectedInputsToToolTipText : IMultiValueConverter {
        public static ConnectedInputsToToolTipText Instance { get; private set; }
        static ConnectedInputsToToolTipText() {
            Instance = new ConnectedInputsToToolTipText();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // This fixed default text is returned when the first value is not a source list, when
            // the second is not a sink signal, or when the list is empty.
            string result = "Не используется";

            var inputCollection = values[0] as List<InternalSourceSignal>;
            if (inputCollection != null) {
                var sinkSignal = values[1] as InternalSinkSignal;
                if ((sinkSignal != null) && (inputCollection.Count != 0)) {
                    // Sorting a copy leaves the order of the bound list untouched.
                    List<InternalSourceSignal> listOfInputs = new List<InternalSourceSignal>(inputCollection);
                    List<int> savedSchemeNumbers = new List<int>();
                    listOfInputs.Sort(CompareInternalSourceSignalsByDiagramNumber);

                    result = string.Format("{0}.{1}. {2}\nИспользуется в схемах:", sinkSignal.NumberOfDiagram, sinkSignal.NumberOfInternalOutput, sinkSignal.FullName);

                    foreach (InternalSourceSignal element in listOfInputs) {
                        // Sorting puts equal diagram numbers next to each other, and this check
                        // keeps only the first of them, so sources in diagrams 3, 1, 3 give one
                        // line for 1 and one for 3.
                        if (!savedSchemeNumbers.Contains(element.DiagramEntity.Diagram.Number)) {
                            result += string.Format("\n{0}. {1}", element.DiagramEntity.Diagram.Number, element.DiagramEntity.Diagram.Name);
                            savedSchemeNumbers.Add(element.DiagramEntity.Diagram.Number);
                        }
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Orders by ascending Diagram.Number, returning 1, -1 or 0, so sources in the same diagram
        /// count as equal.
        /// </summary>
        private static int CompareInternalSourceSignalsByDiagramNumber(InternalSourceSignal signal1, InternalSourceSignal signal2) {
            int result = 0;
            if (signal1.DiagramEntity.Diagram.Number > signal2.DiagramEntity.Diagram.Number) {
                result = 1;
            } else if (signal1.DiagramEntity.Diagram.Number < signal2.DiagramEntity.Diagram.Number) {
                result = -1;
            }

            return result;
        }

    }
}
