using System.Collections.Generic;
using System.Linq;

using Tumbleweed.ViewModels;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// A measuring instrument with numbered channels, each carrying one probe of the diagrams.
    /// </summary>
    abstract class MeasuringInstrument
    {
        public class Channel
        {
            public int Index;
            public DiagramProbeViewModel Probe;
        }

        protected readonly List<Channel> Channels = new List<Channel>();

        /// <summary>
        /// Returns the channel that carries the probe, or null when the probe is detached.
        /// </summary>
        public Channel FindAttachedChannel(DiagramProbeViewModel probe)
        {
            return Channels.FirstOrDefault(channel => channel.Probe == probe);
        }

        /// <summary>
        /// Attaches the probe to the lowest free channel, counting from 1.
        /// </summary>
        public Channel Attach(DiagramProbeViewModel probe)
        {
            int index = 1;
            while (Channels.Any(channel => channel.Index == index))
            {
                index++;
            }
            return Attach(probe, index);
        }

        /// <summary>
        /// Attaches the probe to the channel with the given index, leaving its former channel. The
        /// index -1 of a probe saved detached leaves it detached.
        /// </summary>
        public Channel Attach(DiagramProbeViewModel probe, int index)
        {
            Detach(probe);
            if (index < 0)
            {
                return null;
            }

            Channel channel = new Channel { Index = index, Probe = probe };
            Channels.Add(channel);
            return channel;
        }

        public void Detach(DiagramProbeViewModel probe)
        {
            Channels.RemoveAll(channel => channel.Probe == probe);
        }
    }
}
