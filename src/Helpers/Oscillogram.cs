using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using NLog;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// This class provides methods for storing and retrieving oscillographic data in the
    /// Common Format for Transient Data Exchange (COMTRADE)
    /// </summary>
    internal partial class Oscillogram
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Oscillogram() { }

        #region Public members

        #region Type definition for Configuration
        /// <summary>
        /// ID for revision year from which the COMTRADE specifications were defined
        /// </summary>
        public enum RevisionYearID
        {
            YEAR_1991,
            YEAR_1999,
            YEAR_2013_MULTIPLE_FILES,
            YEAR_2013_SINGLE_FILE
        }

        /// <summary>
        /// Time units used in the data file (1999 and 2013 only)
        /// </summary>
        public enum TimeUnitsID
        {
            MICROSECONDS,
            NANOSECONDS
        }

        /// <summary>
        /// Format of the data file
        /// </summary>
        public enum DataFileTypeID
        {
            ASCII,
            BINARY,
            BINARY32,
            FLOAT32
        }

        /// <summary>
        /// Quality of clock used to produce timestamps (1999 and 2013 only)
        /// </summary>
        public enum TimeQualityCode
        {
            /// <summary>
            /// The underlying values are the characters written verbatim into the configuration
            /// file.
            /// </summary>
            NORMAL_OPERATION = '0',
            TIME_1_NS        = '1',
            TIME_10_NS       = '2',
            TIME_100_NS      = '3',
            TIME_1_US        = '4',
            TIME_10_US       = '5',
            TIME_100_US      = '6',
            TIME_1_MS        = '7',
            TIME_10_MS       = '8',
            TIME_100_MS      = '9',
            TIME_1_S         = 'A',
            TIME_10_S        = 'B',
            FAILURE          = 'F'
        }

        /// <summary>
        /// Leap second indicator (1999 and 2013 only)
        /// </summary>
        public enum LeapSecondIndicator
        {
            /// <summary>
            /// The underlying values are the characters written verbatim into the configuration
            /// file.
            /// </summary>
            NO_LEAP_SECOND         = '0',
            LEAP_SECOND_ADDED      = '1',
            LEAP_SECOND_SUBTRACTED = '2',
            LEAP_SECOND_NOT_AVAILABLE = '3'
        }


        /// <summary>
        /// Value scaling ID for analog channel
        /// </summary>
        public enum AnalogValueScalingID
        {
            PRIMARY,
            SECONDARY
        }

        /// <summary>
        /// A struct representing timestamps
        /// </summary>
        public struct Timestamp
        {
            public int Day;
            public int Month;
            public int Year;
            public int Hour;
            public int Minute;
            public int Second;
            public int Nanosecond;
        }

        /// <summary>
        /// A class that defines analog channel configuraton info
        /// </summary>
        public class AnalogChannelInfo
        {
            /// <summary>
            /// Copies the members of the current instance to another
            /// </summary>
            /// <param name="dest">The destination AnalogChannelInfo instance to be modified</param>
            public void CopyTo(AnalogChannelInfo dest)
            {
                dest.Index                 = this.Index;
                // string.Copy throws on a null string, so every string field must be non-null, at
                // most empty.
                dest.Name                  = string.Copy(this.Name);
                dest.PhaseName             = string.Copy(this.PhaseName);
                dest.CircuitComponentName  = string.Copy(this.CircuitComponentName);
                dest.UnitsName             = string.Copy(this.UnitsName);
                dest.A                     = this.A;
                dest.B                     = this.B;
                dest.TimeSkew              = this.TimeSkew;
                dest.MinDataValue          = this.MinDataValue;
                dest.MaxDataValue          = this.MaxDataValue;
                dest.PrimaryFactor         = this.PrimaryFactor;
                dest.SecondaryFactor       = this.SecondaryFactor;
                dest.DataScalingID         = this.DataScalingID;
            }

            /// <summary>
            /// Channel number
            /// </summary>
            public int    Index = 1;

            /// <summary>
            /// Name (alphanumeric characters only)
            /// </summary>
            public string Name = string.Empty;

            /// <summary>
            /// Name of current phase (for phase-to-neutral voltages and phase currents)
            /// </summary>
            public string PhaseName = string.Empty;

            /// <summary>
            /// Name of the component in the circuit where the input originates (e.g. LINE1). Not to be confused with the name of a specific channel.
            /// </summary>
            public string CircuitComponentName = string.Empty;

            /// <summary>
            /// Name of units (e.g. KV, KA)
            /// </summary>
            public string UnitsName = string.Empty;

            /// <summary>
            /// A in y = Ax + B
            /// </summary>
            public double A = 1;
            public double B = default;

            /// <summary>
            /// Time skew (1999 and 2013 only)
            /// </summary>
            public double TimeSkew = default;

            /// <summary>
            /// Lowest values of the A/D range
            /// </summary>
            public double MinDataValue = default;
            public double MaxDataValue = default;

            /// <summary>
            /// Primary and secondary factors for CT and PT (2013 only)
            /// </summary>
            public double PrimaryFactor = 1;
            public double SecondaryFactor = 1;

            /// <summary>
            /// Data scaling ID (2013 only)
            /// </summary>
            public AnalogValueScalingID DataScalingID = default; 
        }

        /// <summary>
        /// A class that defines digital channel configuration info
        /// </summary>
        public class DigitalChannelInfo
        {
            /// <summary>
            /// Copies the members of the current instance to another
            /// </summary>
            /// <param name="dest">The destination DigitalChannelInfo instance to be modified</param>
            public void CopyTo(DigitalChannelInfo dest)
            {
                dest.Index                 = this.Index;
                dest.Name                  = string.Copy(this.Name);
                dest.PhaseName             = string.Copy(this.PhaseName);
                dest.CircuitComponentName  = string.Copy(this.CircuitComponentName);
                dest.NormalState           = this.NormalState;
            }

            /// <summary>
            /// Channel number
            /// </summary>
            public int    Index = 1;

            /// <summary>
            /// Name (alphanumeric characters only)
            /// </summary>
            public string Name = string.Empty;

            /// <summary>
            /// Name of current phase (for phase-to-neutral voltages and phase currents)
            /// </summary>
            public string PhaseName = string.Empty;

            /// <summary>
            /// Name of the component in the circuit where the input originates (e.g. LINE1). Not to be confused with the name of a specific channel.
            /// </summary>
            public string CircuitComponentName = string.Empty;

            /// <summary>
            /// Normal state of channel
            /// </summary>
            public bool NormalState = default; 
        }

        /// <summary>
        /// A struct that defines sampling interval configuraton info
        /// </summary>
        public struct SamplingIntervalInfo
        {
            public double SampleRate;
            public int    LastSampleNumber;
        }

        /// <summary>
        /// Class that encapsulates all of the configuration info of the oscillographic data
        /// that is stored in the configuration file
        /// </summary>
        public class Configuration
        {
            /// <summary>
            /// Copies the members of the current instance to another
            /// </summary>
            /// <param name="dest">The destination Configuration instance to be modified</param>
            public void CopyTo(Configuration dest)
            {
                dest.StationName               = string.Copy(this.StationName);
                dest.RecordingDeviceName       = string.Copy(this.RecordingDeviceName);
                dest.RevisionYearID            = this.RevisionYearID;

                // Each array is rebuilt with fresh elements, so later changes to the source
                // channels do not reach dest. All three source arrays must be non-null, since
                // their Length is read.
                dest.AnalogChannelInfo         = new AnalogChannelInfo[this.AnalogChannelInfo.Length];
                for (int i = 0; i < this.AnalogChannelInfo.Length; i++)
                {
                    dest.AnalogChannelInfo[i] = new AnalogChannelInfo();
                    this.AnalogChannelInfo[i].CopyTo(dest.AnalogChannelInfo[i]);
                }

                dest.DigitalChannelInfo        = new DigitalChannelInfo[this.DigitalChannelInfo.Length];
                for (int i = 0; i < this.DigitalChannelInfo.Length; i++)
                {
                    dest.DigitalChannelInfo[i] = new DigitalChannelInfo();
                    this.DigitalChannelInfo[i].CopyTo(dest.DigitalChannelInfo[i]);
                }
                // SamplingIntervalInfo is a struct, so assignment copies each element.
                dest.SamplingIntervals         = new SamplingIntervalInfo[SamplingIntervals.Length];
                for (int i = 0; i < SamplingIntervals.Length; i++)
                {
                    dest.SamplingIntervals[i]  = SamplingIntervals[i];
                }
                dest.LineFrequency             = LineFrequency;
                // Timestamp is a struct, so both timestamps are copied by value.
                dest.FirstSampleTime           = FirstSampleTime;
                dest.TriggerPoint              = TriggerPoint;
                dest.TimeUnitsID               = this.TimeUnitsID;
                dest.DataFileType              = DataFileType;
                dest.TimestampMultiplicationFactor = TimestampMultiplicationFactor;
                dest.TimeZoneForTimestamps     = TimeZoneForTimestamps;
                dest.LocalTimeZone             = LocalTimeZone;
                dest.TimeQualityCode           = this.TimeQualityCode;
                dest.LeapSecondIndicator       = this.LeapSecondIndicator;
            }

            /// <summary>
            /// Name of substantial location. This field shall be an empty string ("") when no identification is provided.
            /// </summary>
            public string StationName = string.Empty;

            /// <summary>
            /// Name of device making the recordings. This field shall be an empty string ("") when no identification is provided.
            /// </summary>
            public string RecordingDeviceName = string.Empty;

            /// <summary>
            /// Revision Year
            /// </summary>
            public RevisionYearID RevisionYearID = RevisionYearID.YEAR_2013_SINGLE_FILE;

            /// <summary>
            /// Array of AnalogChannelInfo instances (length can be 0)
            /// </summary>
            public AnalogChannelInfo[] AnalogChannelInfo;

            /// <summary>
            /// Array of DigitalChannelInfo instances (length can be 0)
            /// </summary>
            public DigitalChannelInfo[] DigitalChannelInfo;

            /// <summary>
            /// Line frequency in Hz
            /// </summary>
            public double LineFrequency = 50.0;

            /// <summary>
            /// Array of SamplingIntervalInfo instances (length shall be at least 1)
            /// </summary>
            public SamplingIntervalInfo[] SamplingIntervals;

            /// <summary>
            /// Timestamp where the first sample was taken
            /// </summary>
            public Timestamp FirstSampleTime;

            /// <summary>
            /// Timestamp of the trigger instance
            /// </summary>
            public Timestamp TriggerPoint;

            /// <summary>
            /// Units of time (2013 only)
            /// </summary>
            public TimeUnitsID TimeUnitsID;

            /// <summary>
            /// Format of the data file.
            /// </summary>
            public DataFileTypeID DataFileType = DataFileTypeID.FLOAT32;

            /// <summary>
            /// Factor that multiplies the actual timestamp value. Units of microseconds for 1999, and a 
            /// user-defined unit of time for 2013.
            /// </summary>
            public double TimestampMultiplicationFactor = 1.0;

            /// <summary>
            /// Filler for data compatibility among various oscillographic systems (1999 and 2013)
            /// </summary>
            public short TimeZoneForTimestamps; // In minutes

            /// <summary>
            /// Filler for data compatibility among various oscillographic systems (1999 and 2013)
            /// </summary>
            public short LocalTimeZone; // In minutes

            /// <summary>
            /// Quality of clock used to produce the time tag of the data records (1999 and 2013 only)
            /// </summary>
            public TimeQualityCode TimeQualityCode = TimeQualityCode.NORMAL_OPERATION;

            /// <summary>
            /// Leap second indicator (1999 and 2013 only)
            /// </summary>
            public LeapSecondIndicator LeapSecondIndicator = LeapSecondIndicator.NO_LEAP_SECOND;
        }
        #endregion

        /// <summary>
        /// Possible return codes of the functions that read and write DAME records
        /// </summary>
        public enum ReturnCode
        {
            SUCCESS,
            NOT_ENOUGH_MEMORY,
            INVALID_CONFIG_FILE,
            INVALID_NUMBER_OF_ANALOG_CHANNELS,
            INVALID_NUMBER_OF_DIGITAL_CHANNELS,
            INVALID_TYPE_OF_DATA_FILE,
            INVALID_TIME_QUALITY_CODE,
            INVALID_LEAP_SECOND_INDICATOR,
            INVALID_DATA_SCALING_ID,
            REDUNDANT_FIELDS_IN_ANALOG_CHANNEL_SPEC,
            INVALID_VALUE_OF_DIGITAL_CHANNEL,
            REDUNDANT_FIELDS_IN_DIGITAL_CHANNEL_SPEC,
            REDUNDANT_FIELDS_IN_SAMPLING_INTERVAL_SPEC,
            INVALID_DATA_FILE,
            INVALID_ARGUMENTS,
            FIELD_TOO_LONG,
            INCOMPATIBLE_OPEN_MODE,
            FILE_IO_ERROR,
        }

        /// <summary>
        /// Configuration of current oscillography record
        /// </summary>
        public readonly Configuration Config = new Configuration();


        #region Constants
        public const char FIELD_DELIMITER = ',';
        public const char CR_SYMBOL = '\r'; // Carriage return character
        public const char LF_SYMBOL = '\n'; // Line feed character
        public const string LINE_DELIMITER = "\r\n";
        public const byte EOF_SYMBOL = 0x1A; // Ctrl+Z character which represents the end of an ASCII data file

        public const Int16 LARGEST_NEGATIVE_BINARY = -32768;
        public const Int32 LARGEST_NEGATIVE_BINARY32 = -2147483648;
        /// <summary>
        /// Negative infinity, the lowest float32 value.
        /// </summary>
        public const float LARGEST_NEGATIVE_FLOAT32 = float.NegativeInfinity;

        public const int MIN_LENGTH_OF_STATION_NAME = 0;
        public const int MAX_LENGTH_OF_STATION_NAME = 64;
        public const int MIN_LENGTH_OF_RECORDING_DEVICE_NAME = 0;
        public const int MAX_LENGTH_OF_RECORDING_DEVICE_NAME = 64;
        public const int MIN_LENGTH_OF_CHANNEL_NAME = 1;
        public const int MAX_LENGTH_OF_CHANNEL_NAME = 128;
        public const int MIN_LENGTH_OF_PHASE_NAME = 0;
        public const int MAX_LENGTH_OF_PHASE_NAME = 2;
        public const int MIN_LENGTH_OF_CIRCUIT_COMPONENT_NAME = 0;
        public const int MAX_LENGTH_OF_CIRCUIT_COMPONENT_NAME = 64;
        public const int MIN_LENGTH_OF_UNITS_NAME = 1;
        public const int MAX_LENGTH_OF_UNITS_NAME = 32;

        /// <summary>
        /// The CFG heading has no leading CRLF because it opens the file. The later headings start
        /// with CRLF to end the preceding section's last line.
        /// </summary>
        private const string CFG_SECTION_DELIMITER_IN_CFF = "--- file type: CFG ---" + LINE_DELIMITER;
        private const string INF_SECTION_DELIMITER_IN_CFF = LINE_DELIMITER + "--- file type: INF ---" + LINE_DELIMITER;
        private const string HDR_SECTION_DELIMITER_IN_CFF = LINE_DELIMITER + "--- file type: HDR ---" + LINE_DELIMITER;
        /// <summary>
        /// The ASCII data heading carries no size, so it lacks the ": " separator of the binary
        /// ones. The closing " ---" and CRLF are appended separately.
        /// </summary>
        private const string ASCII_DATA_SECTION_DELIMITER_IN_CFF = LINE_DELIMITER + "--- file type: DAT ASCII";
        private const string BINARY_DATA_SECTION_DELIMITER_IN_CFF = LINE_DELIMITER + "--- file type: DAT BINARY: ";
        private const string BINARY32_DATA_SECTION_DELIMITER_IN_CFF = LINE_DELIMITER + "--- file type: DAT BINARY32: ";
        private const string FLOAT32_DATA_SECTION_DELIMITER_IN_CFF = LINE_DELIMITER + "--- file type: DAT FLOAT32: ";
        /// <summary>
        /// Sizes are zero-padded to nine digits, so 12345 becomes 000012345.
        /// </summary>
        private const string FORMAT_FOR_DATA_SECTION_SIZE = "{0:D9}";
        private const string ENDING_OF_DATA_SECTION_DELIMITER_IN_CFF = " ---" + LINE_DELIMITER;

        /// <summary>
        /// The number is right-aligned in nine characters with space padding, unlike the
        /// zero-padded data section size.
        /// </summary>
        private const string FORMAT_FOR_LAST_SAMPLE_NUMBER = "{0,9:D}";

        private const string CONFIG_FILE_EXTENSION = ".cfg";
        private const string DATA_FILE_EXTENSION = ".dat";
        private const string TYPE_NAME_OF_ASCII_DATA_FILE = "ASCII";
        private const string TYPE_NAME_OF_BINARY_DATA_FILE = "binary";
        private const string TYPE_NAME_OF_BINARY32_DATA_FILE = "binary32";
        private const string TYPE_NAME_OF_FLOAT32_DATA_FILE = "float32";

        /// <summary>
        /// The field order is fixed here, and callers choose what fills it: month then day for
        /// 1991, day then month otherwise. The 1991 layout takes a two-digit year and six
        /// fractional digits, the other layout four and nine.
        /// </summary>
        private const string TIMESTAMP_LINE_1991 = "{0:D2}/{1:D2}/{2:D2},{3:D2}:{4:D2}:{5:D2}.{6:D6}" + LINE_DELIMITER;
        private const string TIMESTAMP_LINE_2013 = "{0:D2}/{1:D2}/{2:D4},{3:D2}:{4:D2}:{5:D2}.{6:D9}" + LINE_DELIMITER;
        #endregion

        #region Methods for opening and creating a DAME record

        /// <summary>
        /// Opens the DAME files for reading configuration and data
        /// </summary>
        /// <param name="name">Root name of COMTRADE configuration and data files</param> 
        /// <returns>Code indicating the success or failure of the Oscillogram.Open method</returns>
        public ReturnCode Open(string name)
        {
            ReturnCode returnValue = ReturnCode.NOT_ENOUGH_MEMORY;

            string configFilePath = name + CONFIG_FILE_EXTENSION;

            // The mode is set before any file is touched, so a Close after a failed read never
            // appends the ASCII terminator.
            mode = RecordOpenMode.READING;

            // Open config file and read config info
            try
            {
                using (FileStream fileStream = File.OpenRead(configFilePath))
                {
                    returnValue = ReadConfigFile(fileStream, Config);
                }
            }
            catch (Exception)
            {
                returnValue = ReturnCode.FILE_IO_ERROR;
            }

            
            // The data file is opened only after the configuration was read successfully.
            if (returnValue == ReturnCode.SUCCESS)
            {
                // Open data file
                string dataFilePath = name + DATA_FILE_EXTENSION;
                try
                {
                    // The stream stays open after Open returns, and Close releases it.
                    dataFile = File.OpenRead(dataFilePath);
                }
                catch (Exception)
                {
                    returnValue = ReturnCode.FILE_IO_ERROR;
                }
            }

            // Close releases any data file already opened and leaves dataFile null.
            if (returnValue != ReturnCode.SUCCESS)
            {
                Close();
            }

            return returnValue;
        }

        /// <summary>
        /// Creates the configuration file and the data file of the DAME record.
        /// </summary>
        /// <param name="name">Root name of COMTRADE configuration and data files</param>
        /// <param name="newConfig">The configuration of the recording that is to be stored in the configuration file</param>
        /// <returns>Code indicating the success or failure of the Oscillogram.Create method</returns>
        public ReturnCode Create(string name, Configuration newConfig)
        {
            ReturnCode returnValue = ReturnCode.NOT_ENOUGH_MEMORY;

            // Make a copy of configuration in newConfig
            string configFilePath = name + CONFIG_FILE_EXTENSION;
            // Config is readonly, so its contents are overwritten in place, and the writer methods
            // read only Config, never newConfig. All three arrays of newConfig and all its strings
            // must be non-null, even when a channel list is empty.
            CopyConfig(newConfig, Config);

            // WRITING makes Close append the ASCII terminator to the data file.
            mode = RecordOpenMode.WRITING;

            // Open config file and write config info to it
            try
            {
                using (FileStream fileStream = File.Create(configFilePath))
                {
                    returnValue = WriteConfigFile(fileStream);
                }
            }
            catch (Exception)
            {
                returnValue = ReturnCode.FILE_IO_ERROR;
            }
            

            // Open data file
            if (returnValue == ReturnCode.SUCCESS)
            {
                string dataFilePath = name + DATA_FILE_EXTENSION;
                try
                {
                    dataFile = File.Create(dataFilePath);
                }
                catch (Exception)
                {
                    returnValue = ReturnCode.FILE_IO_ERROR;
                }
            }

            // Close releases any data file already opened and leaves dataFile null.
            if (returnValue != ReturnCode.SUCCESS)
            {
                Close();
            }

            return returnValue;
        }

        /// <summary>
        /// Closes the data file.
        /// </summary>
        public void Close()
        {
            if (dataFile != null)
            {
                // The Ctrl+Z terminator goes only into ASCII data files written by this instance.
                // It has to be written before the stream is closed.
                if (mode == RecordOpenMode.WRITING && Config.DataFileType == DataFileTypeID.ASCII)
                {
                    // Terminate data stream in ASCII data file with EOF character
                    dataFile.WriteByte(EOF_SYMBOL);
                }

                dataFile.Close();
                // dataFile is cleared so that a repeated Close, including the one Open and Create
                // make on failure, does nothing.
                dataFile = null;
            }
        }

        /// <summary>
        /// Method for copying an instance of Configuration
        /// </summary>
        /// <param name="pSource">The source configuration</param>
        /// <param name="pDest">The destination configuration</param>
        public void CopyConfig(Configuration pSource, Configuration pDest)
        {
            pSource.CopyTo(pDest);
        }
        #endregion

        #region Methods for handling the config file info

        /// <summary>
        /// Determines the minimum size (in characters) that the buffer used for writing the configuration file must have
        /// </summary>
        public int EvaluateBufferSizeForConfigFile()
        {
            // Estimate size based on assumption that each line can have up to 20 characters in addition to the length of names and values
            int result = 1000 + Config.RecordingDeviceName.Length + Config.StationName.Length +
                Config.SamplingIntervals.Length * 20;

            // Determine length of all analog rows
            for (int i = 0; i < Config.AnalogChannelInfo.Length; i++)
            {
                // Each analog line gets 60 characters plus CRLF for the index, phase, units and
                // numeric fields. Only the channel and component name lengths are counted exactly.
                // All lengths are string lengths in characters, not UTF-8 bytes.
                result += Config.AnalogChannelInfo[i].Name.Length + Config.AnalogChannelInfo[i].CircuitComponentName.Length +
                    60 + LINE_DELIMITER.Length;
            }

            // Determine length of all digital rows
            for (int i = 0; i < Config.DigitalChannelInfo.Length; i++)
            {
                // Each digital line gets 20 characters plus CRLF beyond the two names, for the
                // index, phase and normal state.
                result += Config.DigitalChannelInfo[i].Name.Length + Config.DigitalChannelInfo[i].CircuitComponentName.Length +
                    20 + LINE_DELIMITER.Length;
            }

            return result;
        }

        /// <summary>
        /// Calculates the size in bytes of the data file buffer by observing the size of the configuration file and of each sample
        /// </summary>
        public int CalculateBufferSizeForDataFile()
        {
            int numberOfSamples = 0;

            // With no sampling intervals the data size is 0.
            if (Config.SamplingIntervals.Length != 0)
            {
                // number of samples equals the position of the last sample of the last sampling interval
                numberOfSamples = Config.SamplingIntervals[Config.SamplingIntervals.Length-1].LastSampleNumber;    
            }

            // The last interval's LastSampleNumber is taken as the total sample count, e.g.
            // intervals ending at 1000 and 3000 give 3000 samples.
            return numberOfSamples * GetSampleSize();

        }

        /// <summary>
        /// Calculates the maximum possible buffer size used for storing the entire content of a single COMTRADE file (revision year 2013 only)
        /// </summary>
        /// <param name="numberOfSamples"></param>
        public int EvaluateBufferSizeForSingleFile(int numberOfSamples)
        {
            // The total sums the config estimate, the sampled data and the four section headings.
            // The BINARY heading length is used for every type. The 30 spare bytes leave room for
            // the nine-digit size and the six-character closing " ---" plus CRLF, 15 in all, and
            // for the up to two extra characters of the BINARY32 or FLOAT32 heading.
            return EvaluateBufferSizeForConfigFile() +
                numberOfSamples * GetSampleSize() +
                CFG_SECTION_DELIMITER_IN_CFF.Length +
                INF_SECTION_DELIMITER_IN_CFF.Length +
                HDR_SECTION_DELIMITER_IN_CFF.Length + 
                BINARY_DATA_SECTION_DELIMITER_IN_CFF.Length +
                30; // Additional bytes
        }


        /// <summary>
        /// Writes the string that marks the beginning of the configuration file section in the CFF
        /// </summary>
        /// <param name="fileStream">CFF file stream</param>
        /// <returns>Number of bytes written inside the CFF</returns>
        public int WriteConfigSectionHeadingToFile(FileStream fileStream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(CFG_SECTION_DELIMITER_IN_CFF);

            fileStream.Write(bytes, 0, bytes.Length);

            return bytes.Length;
        }

        /// <summary>
        /// Writes the string that marks the beginning of the INF section in the CFF
        /// </summary>
        /// <param name="fileStream">CFF file stream</param>
        /// <returns>Number of bytes written inside the CFF</returns>
        public int WriteInfSectionHeadingToFile(FileStream fileStream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(INF_SECTION_DELIMITER_IN_CFF);

            fileStream.Write(bytes, 0, bytes.Length);

            return bytes.Length;
        }

        /// <summary>
        /// Writes the string that marks the beginning of the HDR section in the CFF
        /// </summary>
        /// <param name="fileStream">CFF file stream</param>
        /// <returns>Number of bytes written inside the CFF</returns>
        public int WriteHdrSectionHeadingToFile(FileStream fileStream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(HDR_SECTION_DELIMITER_IN_CFF);

            fileStream.Write(bytes, 0, bytes.Length);

            return bytes.Length;
        }

        /// <summary>
        /// Writes the string that marks the beginning of the sampled data section in the CFF
        /// </summary>
        /// <param name="fileStream">CFF file stream</param>
        /// <param name="offsetOfDataSize">Output parameter which returns the offset of the stream 
        /// location where the size of the data section was to be written</param>
        /// <returns>Number of bytes written inside the CFF</returns>
        public int WriteDataSectionHeadingToFile(FileStream fileStream, out long offsetOfDataSize)
        {
            string formatForDataSectionSize = null;
            // This stays a bare CRLF only when DataFileType holds none of the four defined values.
            string dataSectionDelimiterString = LINE_DELIMITER;
            int numberOfBytesWritten = 0;

            // -1 is returned whenever no size field is written.
            offsetOfDataSize = -1;

            switch (Config.DataFileType)
            {
                case DataFileTypeID.ASCII:
                    dataSectionDelimiterString = ASCII_DATA_SECTION_DELIMITER_IN_CFF;
                    break;
                case DataFileTypeID.BINARY:
                    dataSectionDelimiterString = BINARY_DATA_SECTION_DELIMITER_IN_CFF;
                    formatForDataSectionSize = FORMAT_FOR_DATA_SECTION_SIZE;
                    break;
                case DataFileTypeID.BINARY32:
                    dataSectionDelimiterString = BINARY32_DATA_SECTION_DELIMITER_IN_CFF;
                    formatForDataSectionSize = FORMAT_FOR_DATA_SECTION_SIZE;
                    break;
                case DataFileTypeID.FLOAT32:
                    dataSectionDelimiterString = FLOAT32_DATA_SECTION_DELIMITER_IN_CFF;
                    formatForDataSectionSize = FORMAT_FOR_DATA_SECTION_SIZE;
                    break;
            }

            // Write first half of data section delimiter
            byte[] bytes = Encoding.UTF8.GetBytes(dataSectionDelimiterString);
            fileStream.Write(bytes, 0, bytes.Length);
            numberOfBytesWritten += bytes.Length;
                
            // If applicable, leave space for entry of data section size in bytes
            if (!string.IsNullOrEmpty(formatForDataSectionSize))
            {
                // This is the position just before the size digits. It is returned so the
                // nine-digit field can be overwritten once the real data size is known. For ASCII
                // no size is written and the offset stays -1.
                offsetOfDataSize = fileStream.Position; // Save the current stream offset.

                // Write data section size
                bytes = Encoding.UTF8.GetBytes(string.Format(formatForDataSectionSize, CalculateBufferSizeForDataFile()));
                // The size written now is the last sample number times the sample size, e.g. 3000
                // samples of 18 bytes gives 000054000. D9 keeps the field nine digits wide for
                // values below one billion.
                fileStream.Write(bytes, 0, bytes.Length);
                numberOfBytesWritten += bytes.Length;
            }

            // Write second half of data section delimiter
            bytes = Encoding.UTF8.GetBytes(ENDING_OF_DATA_SECTION_DELIMITER_IN_CFF);
            fileStream.Write(bytes, 0, bytes.Length);
            numberOfBytesWritten += bytes.Length;

            return numberOfBytesWritten;
        }

        /// <summary>
        /// Writes the "file type: CFG" section of the CFF file according to the current COMTRADE revision year
        /// </summary>
        /// <param name="buffer">Buffer that holds the textual representation of the CFG configuration of the oscillogram</param>
        /// <param name="offsetOfLastSampleNumber">Byte position within the buffer where the sample number of the last sampling interval was stored</param>
        public ReturnCode WriteConfigFileToBuffer(out byte[] buffer, out int offsetOfLastSampleNumber)
        {
            ReturnCode returnCode = ReturnCode.SUCCESS;

            // Set default file type to be ASCII
            string dataFileTypeString = TYPE_NAME_OF_ASCII_DATA_FILE;

            StringBuilder stringBuilder = new StringBuilder();

            offsetOfLastSampleNumber = 0;
            string tempString;

            // The .cfg, .inf, .hdr file consists of the following lines in the following order. Commas delimit fields, and CRLF progresses to a new line.
            //
            // 1. Station name, recording device id, and revision year.

            // Name of substantial location. This field shall be an empty string ("") when no identification is provided.
            stringBuilder.AppendFormat("{0},{1}", Config.StationName, Config.RecordingDeviceName);

            // According to the C37.111-2013 standard, the revision year field is optional. However, some
            // readers may not have been updated to handle config files without a revision year, so the
            // field is added for maximum compatibility.
            {
                // Assuming a non-zero value indicates a revision year
                if (Config.RevisionYearID != RevisionYearID.YEAR_1991)
                {
                    // Both 2013 variants write 2013, and only YEAR_1999 changes it. YEAR_1991
                    // writes no year field at all.
                    short revisionYear = 2013;
                    if (Config.RevisionYearID == RevisionYearID.YEAR_1999)
                    {
                        revisionYear = 1999;
                    }
                    stringBuilder.AppendFormat(",{0}", revisionYear);
                }
            }
            // Add line delimiter
            stringBuilder.Append(LINE_DELIMITER);

            // 2. Number of channels and channel information. (TT, ##A,##D)
            stringBuilder.AppendFormat("{0},{1}A,{2}D",
                Config.AnalogChannelInfo.Length + Config.DigitalChannelInfo.Length,
                Config.AnalogChannelInfo.Length,
                Config.DigitalChannelInfo.Length);

            // Add line delimiter
            stringBuilder.Append(LINE_DELIMITER);

            // 3. Analog channel information

            // Process each analogue channel
            foreach (var channel in Config.AnalogChannelInfo)
            {
                // Numbers use G7, at most seven significant digits, so 0.123456789 is written as
                // 0.1234568.
                stringBuilder.AppendFormat(
                    CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5:G7},{6:G7},{7:G7},{8:G7},{9:G7}",
                    channel.Index,
                    channel.Name,
                    channel.PhaseName,
                    channel.CircuitComponentName,
                    channel.UnitsName,
                    channel.A,
                    channel.B,
                    channel.TimeSkew,
                    channel.MinDataValue,
                    channel.MaxDataValue);

                if (Config.RevisionYearID != RevisionYearID.YEAR_1991)
                {
                    // Revisions after 1991 add the CT/PT primary and secondary factors and a
                    // scaling letter, 'P' for PRIMARY and 'S' otherwise.
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ",{0:G7},{1:G7},{2}", channel.PrimaryFactor, channel.SecondaryFactor,
                        channel.DataScalingID == AnalogValueScalingID.PRIMARY ? 'P' : 'S');
                }
                
                // Add line delimiter
                stringBuilder.Append(LINE_DELIMITER);

            }

            // 4. Digital channel information

            // Process each digital channel
            foreach (var channel in Config.DigitalChannelInfo)
            {
                stringBuilder.AppendFormat("{0},{1},", channel.Index, channel.Name);
                // Phase and circuit component are written only after 1991, e.g. "5,TRIP,,LINE1,1"
                // against "5,TRIP,1" for 1991.
                if (Config.RevisionYearID != RevisionYearID.YEAR_1991)
                {
                    stringBuilder.AppendFormat("{0},{1},", channel.PhaseName, channel.CircuitComponentName);
                }
                // The normal state is written as 1 for true and 0 for false.
                stringBuilder.AppendFormat("{0}", (channel.NormalState) ? 1 : 0);

                // Add line delimiter
                stringBuilder.Append(LINE_DELIMITER);

            }

            // *. Line frequency (59.94)
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:G7}", Config.LineFrequency);

            // Add line delimiter
            stringBuilder.Append(LINE_DELIMITER);

            // 5. Sampling frequency information
            stringBuilder.AppendFormat("{0}", Config.SamplingIntervals.Length);

            // Add line delimiter
            stringBuilder.Append(LINE_DELIMITER);

            // 6. Sample rate and last sample nymber information
            foreach (SamplingIntervalInfo sampleRateInfo in Config.SamplingIntervals)
            {
                // The trailing comma belongs to the text before the last-sample field, so the
                // offset taken next points at the first padded character of that field.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:G7},", sampleRateInfo.SampleRate);

                // Store the byte offset of the last sample number in the output argument
                // This is a byte offset into the UTF-8 output, not a character offset, so names
                // with multi-byte characters are counted correctly. Each interval overwrites it,
                // so only the last interval's position survives. With no intervals it stays 0.
                offsetOfLastSampleNumber = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString()).Length;

                // The number is padded to a fixed width of nine characters, e.g. 500 becomes six
                // spaces then 500. The value can then be overwritten in place at the stored offset
                // without shifting the rest of the text, as long as the new number also fits in
                // nine digits.
                stringBuilder.AppendFormat(FORMAT_FOR_LAST_SAMPLE_NUMBER, sampleRateInfo.LastSampleNumber);

                // Add line delimiter
                stringBuilder.Append(LINE_DELIMITER);
            }

            // 9. First sample and trigger point information.
            if (Config.RevisionYearID == RevisionYearID.YEAR_1991)
            {
                // Time stamp format: MM/DD/YY, HH:mm:ss[.SSSSSS]
                tempString = string.Format(TIMESTAMP_LINE_1991, Config.FirstSampleTime.Month, Config.FirstSampleTime.Day,
                    Config.FirstSampleTime.Year - 2000, Config.FirstSampleTime.Hour, Config.FirstSampleTime.Minute,
                    Config.FirstSampleTime.Second, Config.FirstSampleTime.Nanosecond / 1000);
                stringBuilder.Append(tempString);

                // As for the first sample above, 1991 puts the month before the day and uses a
                // two-digit year from Year - 2000, so 2024 gives 24. Nanosecond / 1000 truncates
                // to microseconds, so 123456789 gives 123456.
                tempString = string.Format(TIMESTAMP_LINE_1991, Config.TriggerPoint.Month, Config.TriggerPoint.Day,
                    Config.TriggerPoint.Year - 2000, Config.TriggerPoint.Hour, Config.TriggerPoint.Minute,
                    Config.TriggerPoint.Second, Config.TriggerPoint.Nanosecond / 1000);
                stringBuilder.Append(tempString);
            }
            else
            {
                // Time stamp format: dd/MM/yyyy,HH:mm:ss[.sssssssss]
                tempString = string.Format(TIMESTAMP_LINE_2013, Config.FirstSampleTime.Day, Config.FirstSampleTime.Month,
                    Config.FirstSampleTime.Year, Config.FirstSampleTime.Hour, Config.FirstSampleTime.Minute,
                    Config.FirstSampleTime.Second, Config.FirstSampleTime.Nanosecond);
                // This layout serves 1999 and both 2013 variants: day before month, a four-digit
                // year and all nine nanosecond digits.
                stringBuilder.Append(tempString);

                // Append trigger point time
                tempString = string.Format(TIMESTAMP_LINE_2013, Config.TriggerPoint.Day, Config.TriggerPoint.Month,
                    Config.TriggerPoint.Year, Config.TriggerPoint.Hour, Config.TriggerPoint.Minute,
                    Config.TriggerPoint.Second, Config.TriggerPoint.Nanosecond);
                stringBuilder.Append(tempString);
            }

            // 10. Data file type

            // Determine textual representation of data file type
            switch (Config.DataFileType)
            {
                case DataFileTypeID.ASCII:
                    dataFileTypeString = TYPE_NAME_OF_ASCII_DATA_FILE;
                    break;
                case DataFileTypeID.BINARY:
                    dataFileTypeString = TYPE_NAME_OF_BINARY_DATA_FILE;
                    break;
                case DataFileTypeID.BINARY32:
                    dataFileTypeString = TYPE_NAME_OF_BINARY32_DATA_FILE;
                    break;
                case DataFileTypeID.FLOAT32:
                    dataFileTypeString = TYPE_NAME_OF_FLOAT32_DATA_FILE;
                    break;
            }

            // Write data file type
            stringBuilder.AppendFormat("{0}", dataFileTypeString);

            // Add line delimiter
            stringBuilder.Append(LINE_DELIMITER);

            // 11. Time stamp multiplication factor

            // Time stamp multiplication factor and filler
            if (Config.RevisionYearID != RevisionYearID.YEAR_1991)
            {
                // Lines 11 to 13 are written only for revisions after 1991, so a 1991
                // configuration ends with the data file type line. The values of TimeQualityCode
                // and LeapSecondIndicator are the characters written, so the defaults give "0,0".
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:G7}", Config.TimestampMultiplicationFactor);

                // Add line delimiter
                stringBuilder.Append(LINE_DELIMITER);

                // 12. Time code and local code (1999 and 2013 only)

                // Time zone to which the time stamps in the data file are to be converted, relative to UTC
                stringBuilder.Append(PrintTimeZoneInfo(Config.TimeZoneForTimestamps));

                // Example: TimeZoneForTimestamps 0 and LocalTimeZone -330 give "0,-5h30".
                stringBuilder.Append(",");

                // Local time zone in effect at the site where the oscillographic recording is being made
                stringBuilder.Append(PrintTimeZoneInfo(Config.LocalTimeZone));

                // Add line delimiter
                stringBuilder.Append(LINE_DELIMITER);

                // 13. Time quality code and leap second indicator (1999 and 2013 only)
                stringBuilder.AppendFormat("{0},{1}", (char)Config.TimeQualityCode, (char)Config.LeapSecondIndicator);

                // Add line delimiter
                stringBuilder.Append(LINE_DELIMITER);
            }
            // UTF-8 is the same encoding used when taking the offset above, so
            // offsetOfLastSampleNumber indexes this buffer directly.
            buffer = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString());

            return returnCode;
        }

        /// <summary>
        /// Computes the size of the binary representation of the current sample based on the
        /// number of analog channels and the format of the data file.
        /// </summary>
        /// <returns>Computed sample size in bytes</returns>
        public int GetSampleSize()
        {
            int numberOfBytesPerValue = 4;

            if (Config.DataFileType == DataFileTypeID.BINARY) 
            {
                numberOfBytesPerValue = 2;
            }

            // Each sample holds a 4-byte sample number and a 4-byte timestamp, then one value per
            // analog channel and one 16-bit word per 16 digital channels. Example: BINARY with 3
            // analog and 20 digital channels gives 8 + 3*2 + 2*2 = 18 bytes. Every type other than
            // BINARY, ASCII included, counts 4 bytes per analog value.
            return 8 + Config.AnalogChannelInfo.Length*numberOfBytesPerValue + 2*ConvertNumberOfDigitalChannelsToWords();
        }
        #endregion

        #region Methods for reading and writing the config file

        /// <summary>
        /// Writes the configuration file of the DAME record using the COMTRADE format
        /// </summary>
        /// <param name="fileStream">The file stream to which the configuration file contents will be written</param>
        public ReturnCode WriteConfigFile(FileStream fileStream)
        {
            // The last-sample offset is not used here. The buffer is written in one piece, and
            // only on SUCCESS.
            ReturnCode returnCode = WriteConfigFileToBuffer(out byte[] buffer, out int offsetOfLastSampleNumber);
            if(returnCode == ReturnCode.SUCCESS)
            {
                fileStream.Write(buffer, 0, buffer.Length);
            }

            return returnCode;
        }


        /// <summary>
        /// Converts number of digital channels to the number of 16-bit words
        /// </summary>
        /// <returns>Number of 16-bit words</returns>
        public int ConvertNumberOfDigitalChannelsToWords()
        {
            // This is ceiling division by 16: 0 channels give 0 words, 16 give 1, and 17 give 2.
            return (Config.DigitalChannelInfo.Length / 16) + (Config.DigitalChannelInfo.Length % 16 != 0 ? 1 : 0);
        }

        /// <summary>
        /// Formats the number representing a time zone offset in minutes into a string according to the general COMTRADE 
        /// recommendation. If the time zone offset is unknown, a 0 should be printed to avoid confusion.
        /// </summary>
        /// <param name="timeZoneInMinutes">The time zone offset in minutes</param>
        /// <returns>Text representation of the hours and minutes offset</returns>
        private string PrintTimeZoneInfo(short timeZoneInMinutes)
        {

            // Integer division truncates toward zero, so the sign stays on the hours, and the
            // minutes come from the absolute value. Examples: -330 prints "-5h30", 120 prints "2"
            // and 0 prints "0".
            int hours = timeZoneInMinutes / 60;
            int minutes = Math.Abs(timeZoneInMinutes) % 60;
                    
            string tempString = string.Format("{0}", hours);
            // Whole-hour offsets print the hours alone, without an "h0" suffix.
            if ((minutes != 0) && (timeZoneInMinutes != 0))
            {
                tempString = tempString + string.Format("h{0}", minutes);
            }

            return tempString;
        }

        #endregion
        #endregion
        #region Private members

        #region Enumerations

        /// <summary>
        /// Return code of function that reads one comma-separated field
        /// </summary>
        enum ReadFieldReturnCode
        {
            SUCCESS,
            EOF,
            IO_ERROR,
            FIELD_TOO_LONG,
            INVALID_DATA_FILE
        }

        /// <summary>
        /// Mode in which the comtrade record was opened
        /// </summary>
        enum RecordOpenMode
        {
            READING,
            WRITING
        }
        #endregion

        /// <summary>
        /// Denotes whether the comtrade record was opened in reading or writing mode
        /// </summary>
        RecordOpenMode mode;

        /// <summary>
        /// Stream for reading and writing the data file of the comtrade record
        /// </summary>
        FileStream dataFile;

        #endregion

    }
}
