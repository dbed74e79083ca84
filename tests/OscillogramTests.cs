using System;
using System.IO;
using System.Linq;
using System.Text;
using Tumbleweed.Helpers;
using Xunit;

namespace Tumbleweed.Tests
{
    public class OscillogramTests
    {
        static string TempName() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // Каждое поле, которое пишет WriteConfigFile, отличается здесь от значения по умолчанию.
        static Oscillogram.Configuration MakeConfiguration(Oscillogram.RevisionYearID revision)
        {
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

        // Create заменяет прежнюю, более длинную запись, а Open читает её конфигурацию обратно:
        // прочитанная конфигурация пишется в точности в тот же файл .cfg.
        [Fact]
        public void CreateReplacesOlderRecordAndOpenReadsItsConfigurationBack()
        {
            foreach (var revision in new[] { Oscillogram.RevisionYearID.YEAR_1991, Oscillogram.RevisionYearID.YEAR_2013_MULTIPLE_FILES })
            {
                string name = TempName();
                File.WriteAllBytes(name + ".cfg", new byte[10000]);
                File.WriteAllBytes(name + ".dat", new byte[10000]);

                Oscillogram created = new Oscillogram();
                Assert.Equal(Oscillogram.ReturnCode.SUCCESS, created.Create(name, MakeConfiguration(revision)));
                created.Close();
                Assert.Empty(File.ReadAllBytes(name + ".dat"));

                Oscillogram opened = new Oscillogram();
                Assert.Equal(Oscillogram.ReturnCode.SUCCESS, opened.Open(name));
                opened.Close();
                opened.WriteConfigFileToBuffer(out byte[] rewritten, out _);
                Assert.Equal(File.ReadAllBytes(name + ".cfg"), rewritten);
                Assert.Equal(revision, opened.Config.RevisionYearID);
            }
        }

        // Файл .cff: конфигурация, заголовки разделов, число отсчётов и сами отсчёты FLOAT32 (номер,
        // метка времени в мкс, аналоговые значения, дискретные каналы по 16 в слове).
        [Fact]
        public void CffCarriesConfigurationHeadingsAndSamplesOfEveryChannel()
        {
            string filename = TempName() + ".cff";
            Oscillogram.Configuration config = new Oscillogram.Configuration
            {
                AnalogChannelInfo = new[] { new Oscillogram.AnalogChannelInfo { Name = "Щуп 1" } },
                DigitalChannelInfo = Enumerable.Range(1, 17)
                    .Select(i => new Oscillogram.DigitalChannelInfo { Index = i, Name = "Щуп " + (i + 1) }).ToArray(),
                SamplingIntervals = new[] { new Oscillogram.SamplingIntervalInfo { SampleRate = 100, LastSampleNumber = 2 } }
            };
            bool[] first = new bool[17], second = new bool[17];
            first[0] = first[16] = second[1] = true;
            Oscillogram record = new Oscillogram();
            Assert.Equal(Oscillogram.ReturnCode.SUCCESS,
                record.CreateSingleFile(filename, config, new[] { new[] { 1.5f }, new[] { -2.25f } }, new[] { first, second }));

            record.WriteConfigFileToBuffer(out byte[] cfg, out _);
            string cfgText = Encoding.UTF8.GetString(cfg);
            Assert.Contains("\r\n18,1A,17D\r\n", cfgText);
            Assert.Contains("\r\n100,        2\r\n", cfgText);
            Assert.EndsWith("\r\nfloat32\r\n1\r\n0,0\r\n0,0\r\n", cfgText);

            MemoryStream expected = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(expected);
            writer.Write(Encoding.UTF8.GetBytes("--- file type: CFG ---\r\n"));
            writer.Write(cfg);
            writer.Write(Encoding.UTF8.GetBytes("\r\n--- file type: INF ---\r\n\r\n--- file type: HDR ---\r\n" +
                                                "\r\n--- file type: DAT FLOAT32: 000000032 ---\r\n"));
            writer.Write(1); writer.Write(0); writer.Write(1.5f); writer.Write((ushort)0x0001); writer.Write((ushort)0x0001);
            writer.Write(2); writer.Write(10000); writer.Write(-2.25f); writer.Write((ushort)0x0002); writer.Write((ushort)0);
            Assert.Equal(expected.ToArray(), File.ReadAllBytes(filename));
        }

        // Моделирование (ProjectViewModel.ExecuteBytecode) ведёт осциллограф так: Start, CollectData
        // в каждом цикле, Stop с числом отсчётов в секунду, Save. Второй, более короткий прогон того же
        // осциллографа начинает запись заново и заменяет файл первого целиком.
        [Fact]
        public void SecondShorterSimulationRunReplacesTheCffOfTheFirst()
        {
            string filename = TempName() + ".cff";
            Oscillograph oscillograph = new Oscillograph();
            foreach (int numberOfCycles in new[] { 3, 2 })
            {
                oscillograph.Start();
                for (int i = 0; i < numberOfCycles; i++)
                {
                    oscillograph.CollectData(new Bytecode());
                }
                oscillograph.Stop(1000.0 / 30);
                oscillograph.Save(filename);
            }

            byte[] bytes = File.ReadAllBytes(filename);
            Assert.StartsWith("--- file type: CFG ---\r\n,,2013\r\n0,0A,0D\r\n50\r\n1\r\n33.33333,        2\r\n",
                Encoding.UTF8.GetString(bytes));

            MemoryStream expected = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(expected);
            writer.Write(Encoding.UTF8.GetBytes("\r\n--- file type: DAT FLOAT32: 000000016 ---\r\n"));
            writer.Write(1); writer.Write(0);
            writer.Write(2); writer.Write(30000);
            Assert.Equal(expected.ToArray(), bytes.Skip(bytes.Length - (int)expected.Length));
        }
    }
}
