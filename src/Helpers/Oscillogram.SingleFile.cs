using System;
using System.Collections.Generic;
using System.IO;

namespace Tumbleweed.Helpers
{
    internal partial class Oscillogram
    {
        #region Methods for opening and creating a DAME record

        /// <summary>
        /// Creates the single file (CFF) of the DAME record: the configuration, empty INF and HDR
        /// sections and the samples in the FLOAT32 format of the data file. An existing file is replaced.
        /// </summary>
        /// <param name="filename">Full name of the CFF</param>
        /// <param name="newConfig">The configuration of the recording; the last sample number of its
        /// only sampling interval is the number of samples</param>
        /// <param name="analogSamples">Values of the analog channels, one array per sample</param>
        /// <param name="digitalSamples">States of the digital channels, one array per sample</param>
        /// <returns>Code indicating the success or failure of the Oscillogram.CreateSingleFile method</returns>
        public ReturnCode CreateSingleFile(string filename, Configuration newConfig, IList<float[]> analogSamples, IList<bool[]> digitalSamples)
        {
            CopyConfig(newConfig, Config);

            ReturnCode returnCode;
            using (FileStream fileStream = File.Create(filename))
            {
                WriteConfigSectionHeadingToFile(fileStream);
                returnCode = WriteConfigFile(fileStream);
                if (returnCode == ReturnCode.SUCCESS)
                {
                    WriteInfSectionHeadingToFile(fileStream);
                    WriteHdrSectionHeadingToFile(fileStream);
                    WriteDataSectionHeadingToFile(fileStream, out _);

                    // Binary data are little-endian, as BinaryWriter writes them.
                    BinaryWriter writer = new BinaryWriter(fileStream);
                    for (int i = 0; i < analogSamples.Count; i++)
                    {
                        // The sample number counts from 1, and the timestamp times the multiplication
                        // factor gives the microseconds since the first sample.
                        writer.Write(i + 1);
                        writer.Write((int)Math.Round(i * 1000000.0 /
                            (Config.SamplingIntervals[0].SampleRate * Config.TimestampMultiplicationFactor)));

                        foreach (float value in analogSamples[i])
                        {
                            writer.Write(value);
                        }

                        // Digital channels are packed 16 to a word, the first channel in the lowest bit.
                        ushort[] words = new ushort[ConvertNumberOfDigitalChannelsToWords()];
                        for (int channel = 0; channel < digitalSamples[i].Length; channel++)
                        {
                            if (digitalSamples[i][channel])
                            {
                                words[channel / 16] |= (ushort)(1 << (channel % 16));
                            }
                        }
                        foreach (ushort word in words)
                        {
                            writer.Write(word);
                        }
                    }
                }
            }

            return returnCode;
        }

        #endregion
    }
}
