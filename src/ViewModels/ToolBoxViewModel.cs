/*
 * Base class for tool box groups. Each subclass supplies a header and refills the shared
 * observable item collection for a device, while an expanded flag raises change notifications for
 * binding.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Tumbleweed.Helpers;

namespace Tumbleweed.ViewModels
{
    abstract class ToolBoxViewModel : INotifyPropertyChanged
    {
        public abstract string Header { get; }

        /// <summary>
        /// The property is get-only, so the collection instance never changes. Subclasses refill it
        /// in place, and bound views see each Clear and Add as a notification.
        /// </summary>
        public ObservableCollection<ToolBoxData> ToolBoxItems
            { get; } = new ObservableCollection<ToolBoxData>();


        public abstract void UpdateItems(DeviceViewModel deviceVM);

        bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // Because of this equality check, setting the same value again raises no
                // PropertyChanged event.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
