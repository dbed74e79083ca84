using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Tumbleweed.Helpers
{
    internal partial class Oscillogram
    {
        #region Methods for reading and writing the config file

        /// <summary>
        /// Reads the configuration file of the DAME record as WriteConfigFile writes it: the same
        /// revisions, fields and order. The revision year 2013 is read as YEAR_2013_MULTIPLE_FILES,
        /// since the configuration file is separate from the data file.
        /// </summary>
        /// <param name="fileStream">The file stream from which the configuration file contents are read</param>
        /// <param name="config">The configuration to be filled</param>
        public ReturnCode ReadConfigFile(FileStream fileStream, Configuration config)
        {
            try
            {
                // 1. Station name, recording device id and the revision year, absent in 1991
                string[] fields = ReadLine(fileStream, 2, 3, ReturnCode.INVALID_CONFIG_FILE);
                config.StationName = fields[0];
                config.RecordingDeviceName = fields[1];
                config.RevisionYearID = fields.Length == 2 ? RevisionYearID.YEAR_1991 :
                    fields[2] == "1999" ? RevisionYearID.YEAR_1999 :
                    fields[2] == "2013" ? RevisionYearID.YEAR_2013_MULTIPLE_FILES :
                    throw new InvalidConfigFileException(ReturnCode.INVALID_CONFIG_FILE);
                bool is1991 = config.RevisionYearID == RevisionYearID.YEAR_1991;

                // 2. Number of channels (TT,##A,##D)
                fields = ReadLine(fileStream, 3, 3, ReturnCode.INVALID_CONFIG_FILE);
                config.AnalogChannelInfo = new AnalogChannelInfo[ParseNumberOfChannels(fields[1], 'A', ReturnCode.INVALID_NUMBER_OF_ANALOG_CHANNELS)];
                config.DigitalChannelInfo = new DigitalChannelInfo[ParseNumberOfChannels(fields[2], 'D', ReturnCode.INVALID_NUMBER_OF_DIGITAL_CHANNELS)];

                // 3. Analog channels; revisions after 1991 add the CT/PT factors and the scaling letter
                for (int i = 0; i < config.AnalogChannelInfo.Length; i++)
                {
                    int numberOfFields = is1991 ? 10 : 13;
                    fields = ReadLine(fileStream, numberOfFields, numberOfFields, ReturnCode.REDUNDANT_FIELDS_IN_ANALOG_CHANNEL_SPEC);
                    AnalogChannelInfo channel = config.AnalogChannelInfo[i] = new AnalogChannelInfo
                    {
                        Index = ParseInt(fields[0]),
                        Name = fields[1],
                        PhaseName = fields[2],
                        CircuitComponentName = fields[3],
                        UnitsName = fields[4],
                        A = ParseDouble(fields[5]),
                        B = ParseDouble(fields[6]),
                        TimeSkew = ParseDouble(fields[7]),
                        MinDataValue = ParseDouble(fields[8]),
                        MaxDataValue = ParseDouble(fields[9])
                    };
                    if (!is1991)
                    {
                        channel.PrimaryFactor = ParseDouble(fields[10]);
                        channel.SecondaryFactor = ParseDouble(fields[11]);
                        channel.DataScalingID = fields[12] == "P" ? AnalogValueScalingID.PRIMARY :
                            fields[12] == "S" ? AnalogValueScalingID.SECONDARY :
                            throw new InvalidConfigFileException(ReturnCode.INVALID_DATA_SCALING_ID);
                    }
                }

                // 4. Digital channels; revisions after 1991 add the phase and the circuit component
                for (int i = 0; i < config.DigitalChannelInfo.Length; i++)
                {
                    int numberOfFields = is1991 ? 3 : 5;
                    fields = ReadLine(fileStream, numberOfFields, numberOfFields, ReturnCode.REDUNDANT_FIELDS_IN_DIGITAL_CHANNEL_SPEC);
                    DigitalChannelInfo channel = config.DigitalChannelInfo[i] = new DigitalChannelInfo
                    {
                        Index = ParseInt(fields[0]),
                        Name = fields[1],
                        NormalState = fields[numberOfFields - 1] == "1" ? true :
                            fields[numberOfFields - 1] == "0" ? false :
                            throw new InvalidConfigFileException(ReturnCode.INVALID_VALUE_OF_DIGITAL_CHANNEL)
                    };
                    if (!is1991)
                    {
                        channel.PhaseName = fields[2];
                        channel.CircuitComponentName = fields[3];
                    }
                }

                // *. Line frequency
                config.LineFrequency = ParseDouble(ReadLine(fileStream, 1, 1, ReturnCode.INVALID_CONFIG_FILE)[0]);

                // 5. Number of sampling intervals and 6. their sample rates and last sample numbers
                config.SamplingIntervals = new SamplingIntervalInfo[ParseInt(ReadLine(fileStream, 1, 1, ReturnCode.INVALID_CONFIG_FILE)[0])];
                for (int i = 0; i < config.SamplingIntervals.Length; i++)
                {
                    // int.Parse skips the spaces that pad the last sample number.
                    fields = ReadLine(fileStream, 2, 2, ReturnCode.REDUNDANT_FIELDS_IN_SAMPLING_INTERVAL_SPEC);
                    config.SamplingIntervals[i].SampleRate = ParseDouble(fields[0]);
                    config.SamplingIntervals[i].LastSampleNumber = ParseInt(fields[1]);
                }

                // 9. First sample and trigger point
                config.FirstSampleTime = ReadTimestamp(fileStream, is1991);
                config.TriggerPoint = ReadTimestamp(fileStream, is1991);

                // 10. Data file type
                string dataFileTypeString = ReadLine(fileStream, 1, 1, ReturnCode.INVALID_CONFIG_FILE)[0];
                config.DataFileType =
                    dataFileTypeString == TYPE_NAME_OF_ASCII_DATA_FILE ? DataFileTypeID.ASCII :
                    dataFileTypeString == TYPE_NAME_OF_BINARY_DATA_FILE ? DataFileTypeID.BINARY :
                    dataFileTypeString == TYPE_NAME_OF_BINARY32_DATA_FILE ? DataFileTypeID.BINARY32 :
                    dataFileTypeString == TYPE_NAME_OF_FLOAT32_DATA_FILE ? DataFileTypeID.FLOAT32 :
                    throw new InvalidConfigFileException(ReturnCode.INVALID_TYPE_OF_DATA_FILE);

                if (!is1991)
                {
                    // 11. Time stamp multiplication factor
                    config.TimestampMultiplicationFactor = ParseDouble(ReadLine(fileStream, 1, 1, ReturnCode.INVALID_CONFIG_FILE)[0]);

                    // 12. Time code and local code
                    fields = ReadLine(fileStream, 2, 2, ReturnCode.INVALID_CONFIG_FILE);
                    config.TimeZoneForTimestamps = ParseTimeZoneInfo(fields[0]);
                    config.LocalTimeZone = ParseTimeZoneInfo(fields[1]);

                    // 13. Time quality code and leap second indicator, one character each
                    fields = ReadLine(fileStream, 2, 2, ReturnCode.INVALID_CONFIG_FILE);
                    if (fields[0].Length != 1 || !Enum.IsDefined((TimeQualityCode)fields[0][0]))
                        throw new InvalidConfigFileException(ReturnCode.INVALID_TIME_QUALITY_CODE);
                    if (fields[1].Length != 1 || !Enum.IsDefined((LeapSecondIndicator)fields[1][0]))
                        throw new InvalidConfigFileException(ReturnCode.INVALID_LEAP_SECOND_INDICATOR);
                    config.TimeQualityCode = (TimeQualityCode)fields[0][0];
                    config.LeapSecondIndicator = (LeapSecondIndicator)fields[1][0];
                }
            }
            catch (InvalidConfigFileException ex)
            {
                return ex.ReturnCode;
            }
            catch (FormatException)
            {
                return ReturnCode.INVALID_CONFIG_FILE;
            }

            return ReturnCode.SUCCESS;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Carries the return code of ReadConfigFile out of the helpers that read the lines
        /// </summary>
        private class InvalidConfigFileException : Exception
        {
            public readonly ReturnCode ReturnCode;

            public InvalidConfigFileException(ReturnCode returnCode)
            {
                ReturnCode = returnCode;
            }
        }

        /// <summary>
        /// Reads one comma-separated field: the UTF-8 text up to the next comma or the end of the line
        /// </summary>
        /// <param name="fileStream">The file stream of the configuration file</param>
        /// <param name="field">The text of the field, without CR and LF</param>
        /// <param name="isLastInLine">True when the field ends the line</param>
        private ReadFieldReturnCode ReadField(FileStream fileStream, out string field, out bool isLastInLine)
        {
            List<byte> bytes = new List<byte>();
            int symbol;

            while ((symbol = fileStream.ReadByte()) != -1 && symbol != FIELD_DELIMITER && symbol != LF_SYMBOL)
            {
                if (symbol != CR_SYMBOL)
                {
                    bytes.Add((byte)symbol);
                }
            }

            field = Encoding.UTF8.GetString(bytes.ToArray());
            isLastInLine = symbol != FIELD_DELIMITER;

            return (symbol == -1 && bytes.Count == 0) ? ReadFieldReturnCode.EOF : ReadFieldReturnCode.SUCCESS;
        }

        /// <summary>
        /// Reads the fields of one line. Fewer than minCount fields make the file invalid, more than
        /// maxCount give redundantFieldsCode.
        /// </summary>
        private string[] ReadLine(FileStream fileStream, int minCount, int maxCount, ReturnCode redundantFieldsCode)
        {
            List<string> fields = new List<string>();
            bool isLastInLine;

            do
            {
                if (ReadField(fileStream, out string field, out isLastInLine) != ReadFieldReturnCode.SUCCESS)
                {
                    throw new InvalidConfigFileException(ReturnCode.INVALID_CONFIG_FILE);
                }
                fields.Add(field);
            } while (!isLastInLine);

            if (fields.Count < minCount)
            {
                throw new InvalidConfigFileException(ReturnCode.INVALID_CONFIG_FILE);
            }
            if (fields.Count > maxCount)
            {
                throw new InvalidConfigFileException(redundantFieldsCode);
            }

            return fields.ToArray();
        }

        /// <summary>
        /// Reads a timestamp line: MM/DD/YY,HH:mm:ss.SSSSSS for 1991, dd/MM/yyyy,HH:mm:ss.sssssssss otherwise
        /// </summary>
        private Timestamp ReadTimestamp(FileStream fileStream, bool is1991)
        {
            string[] fields = ReadLine(fileStream, 2, 2, ReturnCode.INVALID_CONFIG_FILE);
            string[] date = fields[0].Split('/');
            string[] time = fields[1].Split(':', '.');

            return new Timestamp
            {
                Day = ParseInt(date[is1991 ? 1 : 0]),
                Month = ParseInt(date[is1991 ? 0 : 1]),
                Year = ParseInt(date[2]) + (is1991 ? 2000 : 0),
                Hour = ParseInt(time[0]),
                Minute = ParseInt(time[1]),
                Second = ParseInt(time[2]),
                Nanosecond = ParseInt(time[3]) * (is1991 ? 1000 : 1)
            };
        }

        /// <summary>
        /// Reads a channel count such as "12A", whose letter must be the given one
        /// </summary>
        private int ParseNumberOfChannels(string field, char letter, ReturnCode errorCode)
        {
            if (!field.EndsWith(letter))
            {
                throw new InvalidConfigFileException(errorCode);
            }
            return ParseInt(field.Substring(0, field.Length - 1));
        }

        /// <summary>
        /// Reads back the offset that PrintTimeZoneInfo prints: "-5h30" gives -330 minutes, "2" gives 120
        /// </summary>
        private short ParseTimeZoneInfo(string field)
        {
            string[] parts = field.Split('h');
            int minutes = parts.Length > 1 ? ParseInt(parts[1]) : 0;

            return (short)(ParseInt(parts[0]) * 60 + (parts[0].StartsWith("-") ? -minutes : minutes));
        }

        private static int ParseInt(string field)
        {
            return int.Parse(field, CultureInfo.InvariantCulture);
        }

        private static double ParseDouble(string field)
        {
            return double.Parse(field, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
