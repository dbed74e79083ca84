using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Tumbleweed.FunctionalElements;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Records, once per simulation cycle, the outputs that its probes sit on and saves them as a
    /// COMTRADE oscillogram. A Boolean output makes a digital channel, an Integer or Real one an
    /// analog channel.
    /// </summary>
    class Oscillograph : MeasuringInstrument
    {
        List<Channel> analogChannels = new List<Channel>();
        List<Channel> digitalChannels = new List<Channel>();
        readonly List<float[]> analogSamples = new List<float[]>();
        readonly List<bool[]> digitalSamples = new List<bool[]>();
        DateTime startTime;
        double samplesPerSecond;

        /// <summary>
        /// Starts a new recording with the channels attached now to probes on the device's diagrams.
        /// </summary>
        public void Start()
        {
            IEnumerable<Channel> channels = Channels.Where(channel => channel.Probe.Diagram.Device.Items.Contains(channel.Probe)).OrderBy(channel => channel.Index).ToList();
            // The type is that of the output the probe records, found behind internal sources too.
            digitalChannels = channels.Where(channel => GetSource(channel.Probe).DataType == FunctionalElement.DataType.Boolean).ToList();
            analogChannels = channels.Where(channel => GetSource(channel.Probe).DataType is FunctionalElement.DataType.Integer or
                                                       FunctionalElement.DataType.Real).ToList();
            analogSamples.Clear();
            digitalSamples.Clear();
            startTime = DateTime.Now;
        }

        /// <summary>
        /// Records one sample: the output of each channel's connection source, read from that
        /// element's record in the bytecode.
        /// </summary>
        public void CollectData(Bytecode bytecode)
        {
            analogSamples.Add(analogChannels.Select(channel => float.Parse(GetOutputValue(bytecode, channel.Probe))).ToArray());
            digitalSamples.Add(digitalChannels.Select(channel => bool.Parse(GetOutputValue(bytecode, channel.Probe))).ToArray());
        }

        public void Stop(double samplesPerSecond)
        {
            this.samplesPerSecond = samplesPerSecond;
        }

        /// <summary>
        /// Saves the recording as a single COMTRADE file (CFF), channels named after their probes.
        /// </summary>
        public void Save(string filename)
        {
            Oscillogram.Timestamp start = new Oscillogram.Timestamp
            {
                Day = startTime.Day,
                Month = startTime.Month,
                Year = startTime.Year,
                Hour = startTime.Hour,
                Minute = startTime.Minute,
                Second = startTime.Second,
                Nanosecond = (int)(startTime.Ticks % TimeSpan.TicksPerSecond) * 100
            };
            Oscillogram.Configuration config = new Oscillogram.Configuration
            {
                AnalogChannelInfo = analogChannels.Select((channel, i) =>
                    new Oscillogram.AnalogChannelInfo { Index = i + 1, Name = GetProbeName(channel) }).ToArray(),
                DigitalChannelInfo = digitalChannels.Select((channel, i) =>
                    new Oscillogram.DigitalChannelInfo { Index = i + 1, Name = GetProbeName(channel) }).ToArray(),
                SamplingIntervals = new[]
                {
                    new Oscillogram.SamplingIntervalInfo { SampleRate = samplesPerSecond, LastSampleNumber = analogSamples.Count }
                },
                FirstSampleTime = start,
                TriggerPoint = start
            };

            if (new Oscillogram().CreateSingleFile(filename, config, analogSamples, digitalSamples) != Oscillogram.ReturnCode.SUCCESS)
            {
                throw new IOException($"Не удалось сохранить осциллограмму {filename}");
            }
        }

        static string GetOutputValue(Bytecode bytecode, DiagramProbeViewModel probe)
        {
            ConnectorViewModel source = GetSource(probe);
            int offset = bytecode.GetFunctionalElementOffset(((FunctionalElement)source.ParentElement.Attributes).IndexForBytecode);
            return source.ParentElement.GetOutputValue(bytecode, offset, source.Index);
        }

        static ConnectorViewModel GetSource(DiagramProbeViewModel probe)
        {
            ConnectorViewModel source = probe.Connection.SourceConnector;
            // An internal source has no record of its own: its value is that of the output feeding
            // its internal sink, followed along chains of internal signals as the compiler rewires them.
            while (source.ParentElement.Attributes is InternalSourceSignal input)
            {
                var sink = (DiagramFunctionalElementViewModel)input.AssociatedOutput.DiagramEntity;
                source = sink.Diagram.GetInputConnectionsOfItem(sink).First().SourceConnector;
            }
            return source;
        }

        static string GetProbeName(Channel channel)
        {
            return ((ProbeAttributesViewModel)channel.Probe.Attributes).Name;
        }
    }
}
