/*
 * Exercises the oscillogram record files end to end: a .cfg/.dat pair created from a configuration
 * and then opened again, a single .cff built from given samples, and the .cff the oscillograph
 * saves after simulation runs. Each test compares whole byte sequences or exact text fragments, so
 * a change to field order, padding, number formatting or section headings makes them fail.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Tumbleweed.Helpers;
using Xunit;

namespace Tumbleweed.Tests
{
    public class OscillogramTests
    {
        /// <summary>
        /// A fresh GUID name in the temp folder, without extension; the tests append .cfg, .dat or
        /// .cff, so no two runs share files.
        /// </summary>
        static string TempName() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // Every field that WriteConfigFile writes differs here from its default value.
        static Oscillogram.Configuration MakeConfiguration(Oscillogram.RevisionYearID revision)
        {
            // Used both as the first sample time and as the trigger point, with a nonzero
            // nanosecond part so that the sub-second field is exercised too.
            Oscillogram.Timestamp time = new Oscillogram.Timestamp
            {
                Day = 14, Month = 12, Year = 2026, Hour = 1, Minute = 2, Second = 3, Nanosecond = 456789000
            };
            return new Oscillogram.Configuration
            {
                StationName = "Подстанция",
                RecordingDeviceName = "Tumbleweed",
                RevisionYearID = revision,
                AnalogChannelInfo = new[]
                {
                    new Oscillogram.AnalogChannelInfo
                    {
                        Index = 1, Name = "Щуп 1", PhaseName = "A", CircuitComponentName = "L1", UnitsName = "kV",
                        A = 0.5, B = -1.25, TimeSkew = 2, MinDataValue = -100, MaxDataValue = 100,
                        PrimaryFactor = 10, SecondaryFactor = 0.1, DataScalingID = Oscillogram.AnalogValueScalingID.SECONDARY
                    }
                },
                DigitalChannelInfo = new[]
                {
                    new Oscillogram.DigitalChannelInfo { Index = 1, Name = "Щуп 2", PhaseName = "B", CircuitComponentName = "L2", NormalState = true },
                    new Oscillogram.DigitalChannelInfo { Index = 2, Name = "Щуп 3" }
                },
                LineFrequency = 60,
                SamplingIntervals = new[] { new Oscillogram.SamplingIntervalInfo { SampleRate = 1000.0 / 30, LastSampleNumber = 500 } },
                FirstSampleTime = time,
                TriggerPoint = time,
                DataFileType = Oscillogram.DataFileTypeID.BINARY32,
                TimestampMultiplicationFactor = 2.5,
                TimeZoneForTimestamps = 120,
                LocalTimeZone = -330,
                TimeQualityCode = Oscillogram.TimeQualityCode.TIME_1_MS,
                LeapSecondIndicator = Oscillogram.LeapSecondIndicator.LEAP_SECOND_ADDED
            };
        }

        // Create replaces an older, longer record, and Open reads its configuration back:
        // the configuration read is written to exactly the same .cfg file.
        [Fact]
        public void CreateReplacesOlderRecordAndOpenReadsItsConfigurationBack()
        {
            foreach (var revision in new[] { Oscillogram.RevisionYearID.YEAR_1991, Oscillogram.RevisionYearID.YEAR_2013_MULTIPLE_FILES })
            {
                string name = TempName();
                // Both files are pre-filled with 10000 zero bytes. Create has to truncate them, so
                // after Close the .dat, which received no samples, is empty rather than 10000
                // bytes long.
                File.WriteAllBytes(name + ".cfg", new byte[10000]);
                File.WriteAllBytes(name + ".dat", new byte[10000]);

                Oscillogram created = new Oscillogram();
                Assert.Equal(Oscillogram.ReturnCode.SUCCESS, created.Create(name, MakeConfiguration(revision)));
                created.Close();
                Assert.Empty(File.ReadAllBytes(name + ".dat"));

                Oscillogram opened = new Oscillogram();
                Assert.Equal(Oscillogram.ReturnCode.SUCCESS, opened.Open(name));
                opened.Close();
                // The opened record writes its configuration back into a buffer. Equality with the
                // file on disk shows that every field Open parsed is reproduced byte for byte.
                opened.WriteConfigFileToBuffer(out byte[] rewritten, out _);
                Assert.Equal(File.ReadAllBytes(name + ".cfg"), rewritten);
                Assert.Equal(revision, opened.Config.RevisionYearID);
            }
        }

        // The .cff file: configuration, section headings, sample count and the FLOAT32 samples (number,
        // timestamp in µs, analog values, digital channels 16 per word).
        [Fact]
        public void CffCarriesConfigurationHeadingsAndSamplesOfEveryChannel()
        {
            // Under a comma-decimal culture the .cfg numbers must still be written with a point.
            CultureInfo previousCulture = CultureInfo.CurrentCulture;
            // ru-RU writes 0.5 as 0,5, and that comma would read as a field separator in the
            // comma-separated .cfg; the asserts below expect a point.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                string filename = TempName() + ".cff";
                Oscillogram.Configuration config = new Oscillogram.Configuration
                {
                    AnalogChannelInfo = new[] { new Oscillogram.AnalogChannelInfo { Name = "Щуп 1", A = 0.5 } },
                    DigitalChannelInfo = Enumerable.Range(1, 17)
                        .Select(i => new Oscillogram.DigitalChannelInfo { Index = i, Name = "Щуп " + (i + 1) }).ToArray(),
                    SamplingIntervals = new[] { new Oscillogram.SamplingIntervalInfo { SampleRate = 100, LastSampleNumber = 2 } }
                };
                // Seventeen digital channels need two 16-bit words per sample, with channel 1 as
                // bit 0 of the first word and channel 17 as bit 0 of the second. The first sample
                // therefore gives 0x0001, 0x0001, and the second, with only channel 2 set, gives
                // 0x0002, 0x0000.
                bool[] first = new bool[17], second = new bool[17];
                first[0] = first[16] = second[1] = true;
                Oscillogram record = new Oscillogram();
                Assert.Equal(Oscillogram.ReturnCode.SUCCESS,
                    record.CreateSingleFile(filename, config, new[] { new[] { 1.5f }, new[] { -2.25f } }, new[] { first, second }));

                record.WriteConfigFileToBuffer(out byte[] cfg, out _);
                string cfgText = Encoding.UTF8.GetString(cfg);
                // 18 channels in all, 1 analog and 17 digital; the analog line carries A as 0.5
                // despite the culture.
                Assert.Contains("\r\n18,1A,17D\r\n1,Щуп 1,,,,0.5,0,0,0,0,", cfgText);
                Assert.Contains("\r\n100,        2\r\n", cfgText);
                Assert.EndsWith("\r\nfloat32\r\n1\r\n0,0\r\n0,0\r\n", cfgText);

                MemoryStream expected = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(expected);
                writer.Write(Encoding.UTF8.GetBytes("--- file type: CFG ---\r\n"));
                writer.Write(cfg);
                writer.Write(Encoding.UTF8.GetBytes("\r\n--- file type: INF ---\r\n\r\n--- file type: HDR ---\r\n" +
                                                    "\r\n--- file type: DAT FLOAT32: 000000032 ---\r\n"));
                // Timestamps are in microseconds: at 100 samples per second, the second sample
                // comes 10 ms, or 10000 µs, after the first.
                writer.Write(1); writer.Write(0); writer.Write(1.5f); writer.Write((ushort)0x0001); writer.Write((ushort)0x0001);
                writer.Write(2); writer.Write(10000); writer.Write(-2.25f); writer.Write((ushort)0x0002); writer.Write((ushort)0);
                Assert.Equal(expected.ToArray(), File.ReadAllBytes(filename));
            }
            finally
            {
                CultureInfo.CurrentCulture = previousCulture;
            }
        }

        // Simulation (ProjectViewModel.ExecuteBytecode) drives the oscillograph like this: Start, CollectData
        // in every cycle, Stop with the samples per second, Save. A second, shorter run of the same
        // oscillograph starts recording anew and replaces the first run's file entirely.
        [Fact]
        public void SecondShorterSimulationRunReplacesTheCffOfTheFirst()
        {
            string filename = TempName() + ".cff";
            // One oscillograph is reused for both runs, so the test expects Start to drop the
            // three samples of the first run before the second run collects two.
            Oscillograph oscillograph = new Oscillograph();
            foreach (int numberOfCycles in new[] { 3, 2 })
            {
                oscillograph.Start();
                for (int i = 0; i < numberOfCycles; i++)
                {
                    oscillograph.CollectData(new Bytecode());
                }
                // Stop receives 1000/30, about 33.333 samples per second, which the .cfg shows as
                // 33.33333.
                oscillograph.Stop(1000.0 / 30);
                oscillograph.Save(filename);
            }

            byte[] bytes = File.ReadAllBytes(filename);
            // The configuration reports no channels, 50 Hz and a last sample number of 2, the
            // second run's count, not 3.
            Assert.StartsWith("--- file type: CFG ---\r\n,,2013\r\n0,0A,0D\r\n50\r\n1\r\n33.33333,        2\r\n",
                Encoding.UTF8.GetString(bytes));

            MemoryStream expected = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(expected);
            // Without channels each sample is 8 bytes (sample number and timestamp), so two
            // samples make a 16-byte DAT section. The second timestamp, 30000 µs, is one period of
            // 1/33.333 s.
            writer.Write(Encoding.UTF8.GetBytes("\r\n--- file type: DAT FLOAT32: 000000016 ---\r\n"));
            writer.Write(1); writer.Write(0);
            writer.Write(2); writer.Write(30000);
            Assert.Equal(expected.ToArray(), bytes.Skip(bytes.Length - (int)expected.Length));
        }
    }
}
