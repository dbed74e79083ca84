/*
 * Holds the settings of one simulation run: total duration and cycle length in milliseconds, and
 * the oscillogram file name. Each setter stores the new value and raises PropertyChanged only when
 * it differs from the stored one, so bound views refresh once per real change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Settings of a simulation run, edited in SimulationDialog.
    /// </summary>
    class Simulator : INotifyPropertyChanged
    {
        int simulationDurationMs = 1000;
        int cycleDurationMs = 10;
        string oscillogramFilename = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public int SimulationDurationMs
        {
            get { return simulationDurationMs; }
            set
            {
                // Skipping equal values keeps a re-entered value from firing a notification;
                // strings compare by content here.
                if (simulationDurationMs != value)
                {
                    simulationDurationMs = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int CycleDurationMs
        {
            get { return cycleDurationMs; }
            set
            {
                if (cycleDurationMs != value)
                {
                    cycleDurationMs = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string OscillogramFilename
        {
            get { return oscillogramFilename; }
            set
            {
                if (oscillogramFilename != value)
                {
                    oscillogramFilename = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, so setters pass nothing;
        /// with no subscribers the event is null and nothing is raised.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
