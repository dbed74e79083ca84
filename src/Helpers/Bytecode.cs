/*
 * Builds a flat byte buffer describing a program of functional elements, then reads values from it
 * and overwrites values in place. Variable initial values are gathered by the Store overloads and
 * written by AddVariables. Each element is appended through Add(FunctionalElement, ...), which
 * records where the element will start and lets the element write itself with the primitive Add
 * overloads. InsertHeading then puts a 20-byte heading and a 16-byte hash region in front, so data
 * begins at byte 36. The variable accessors at the end expect the AddVariables block to sit
 * exactly at byte 36. Multi-byte values go through BitConverter and so use the platform's byte
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO.Hashing;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.Helpers
{
    class Bytecode
    {
        /// <summary>
        /// Sixteen-byte placeholder that InsertHeading copies into the front of the buffer;
        /// InsertRange copies the elements, so the buffer never shares this array.
        /// </summary>
        public readonly static byte[] EmptyBytecodeHash = new byte[SizeOfBytecodeHash];

        /// <summary>
        /// The program bytes as they grow; after InsertHeading the first 36 are heading plus hash
        /// region.
        /// </summary>
        private readonly List<byte> bytecodeBytes = new List<byte>();
        /// <summary>
        /// Values collected by Store, written to the buffer only when AddVariables runs and in
        /// stored order; a value's position in its list is the variableID the Get/Set variable
        /// methods take.
        /// </summary>
        private readonly IList<bool> arrayOfBoolVariables = new List<bool>();
        private readonly IList<int> arrayOfIntVariables = new List<int>();
        private readonly IList<float> arrayOfFloatVariables = new List<float>();
        /// <summary>
        /// Start position of each element in the finished buffer, in the order the elements were
        /// added.
        /// </summary>
        private readonly IList<int> offsetsOfFunctionalElements = new List<int>();

        public const int StructureVersion = 2;
        /// <summary>
        /// 4 bytes version + 8 bytes timestamp + 4 bytes heading CRC + 4 bytes CRC over hash region
        /// and data = 20.
        /// </summary>
        public const int SizeOfHeading = 20;
        /// <summary>
        /// The hash region directly follows the heading, so element data starts at 20 + 16 = 36.
        /// </summary>
        public const int OffsetOfBytecodeHash = SizeOfHeading;
        public const int SizeOfBytecodeHash = 16;

        /// <summary>
        /// Each number is the single byte that AddCommonPart writes and that
        /// ToFunctionID/GetFunctionID cast back, so changing a number changes the encoding; a byte
        /// outside 0..53 still casts to an unnamed FunctionID without throwing.
        /// </summary>
        public enum FunctionID
        {
            None = 0,
            BinarySourceSignal = 1,
            AnalogSourceSignal = 2,
            BinarySinkSignal = 3,
            AnalogSinkSignal = 4,
            And = 5,
            Or = 6,
            Xor = 7,
            Not = 8,
            RSFlipflop = 9,
            RSFlipflopNonVolatile = 10,
            RisingEdgePulseShaper = 11,
            FallingEdgePulseShaper = 12,
            ActivationDelay = 13,
            ReleaseDelay = 14,
            PulseGenerator = 15,
            NOSwitch = 16,
            NCSwitch = 17,
            RealConstant = 18,
            BooleanConstant = 19,
            IntegerConstant = 20,
            Addition = 21,
            Subtraction = 22,
            Division = 23,
            Multiplication = 24,
            Modulus = 25,
            Equal = 26,
            NotEqual = 27,
            Greater = 28,
            GreaterOrEqual = 29,
            Less = 30,
            LessOrEqual = 31,
            Selection = 32,
            MinMax = 33,
            Limits = 34,
            RealVariableValue = 35,
            BooleanVariableValue = 36,
            IntegerVariableValue = 37,
            RealVariable = 38,
            BooleanVariable = 39,
            IntegerVariable = 40,
            Counter = 41,
            UpCounter = 42,
            DownCounter = 43,
            AlarmClock = 44,
            Stopwatch = 45,
            PIDController = 46,
            Clock = 47,
            SubsystemInput = 48,
            SubsystemOutput = 49,
            Condition = 50,
            Subsystem = 51,
            GreaterWithHysteresis = 52,
            LessWithHysteresis = 53,
        }

        /// <summary>
        /// Includes the 36-byte prefix only after InsertHeading has run.
        /// </summary>
        public int Size
        {
            get
            {
                return bytecodeBytes.Count;
            }
        }

        /// <summary>
        /// These overloads all end in ToString(format, index, count), which formats a fresh copy
        /// from GetBytes.
        /// </summary>
        public override string ToString()
        {
            return ToString("{0:X2}");
        }

        public string ToString(int index, int count)
        {
            return ToString("{0:X2}", index, count);
        }

        public string ToString(string format)
        {
            return ToString(format, 0, bytecodeBytes.Count);
        }

        public string ToString(string format, int index, int count)
        {
            return Utils.DumpBytes(GetBytes(), format, index, count);
        }

        /// <summary>
        /// List.ToArray returns a new array, so editing the result leaves the buffer unchanged.
        /// </summary>
        public byte[] GetBytes()
        {
            return bytecodeBytes.ToArray();
        }

        /// <summary>
        /// GetRange throws when index or count is negative or the range runs past Size.
        /// </summary>
        public byte[] GetBytes(int index, int count)
        {
            return bytecodeBytes.GetRange(index, count).ToArray();
        }

        /// <summary>
        /// Copies bytes 20..35. If the buffer is shorter than 36 bytes, hash is left untouched and
        /// nothing signals it. hash needs at least 16 bytes.
        /// </summary>
        public void CopyBytecodeHashTo(byte[] hash)
        {
            if (bytecodeBytes.Count >= Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash)
            {
                for (int i = 0; i < Bytecode.SizeOfBytecodeHash; i++)
                {
                    hash[i] = bytecodeBytes[i + Bytecode.OffsetOfBytecodeHash];
                }
            }
        }

        /// <summary>
        /// Only the source length is checked, so to must have room for to_offset + 16 bytes.
        /// </summary>
        public static void CopyBytecodeHash(byte[] from, int from_offset, byte[] to, int to_offset)
        {
            if (from.Length >= from_offset + Bytecode.SizeOfBytecodeHash)
            {
                for (int i = 0; i < Bytecode.SizeOfBytecodeHash; i++)
                {
                    to[i + to_offset] = from[i + from_offset];
                }
            }
        }

        /// <summary>
        /// Walks from index 15 down to 0 and stops at the first difference, so byte 15 is the most
        /// significant and the bytes order like a little-endian unsigned 128-bit number. Example:
        /// if index 15 is 0x02 here and 0x01 in hash, the result is 1 whatever the lower bytes are.
        /// Needs InsertHeading to have run first; otherwise the indexer throws or reads data bytes.
        /// </summary>
        public int CompareToBytecodeHash(byte[] hash)
        {
            int result = 0;

            for (int i = Bytecode.SizeOfBytecodeHash - 1; i >= 0 && result == 0; i--)
            {
                byte value = bytecodeBytes[i + Bytecode.OffsetOfBytecodeHash];
                byte other_value = hash[i];
                
                result = value > other_value ? 1 : value < other_value ? -1 : 0;
            }

            return result;
        }

        /// <summary>
        /// Same byte ordering as CompareToBytecodeHash, but on two arbitrary arrays and with no
        /// length checks.
        /// </summary>
        public static int CompareBytecodeHashes(byte[] data1, int offset1, byte[] data2, int offset2)
        {
            int result = 0;

            for (int i = Bytecode.SizeOfBytecodeHash - 1; i >= 0 && result == 0; i--)
            {
                byte value = data1[i + offset1];
                byte other_value = data2[i + offset2];

                result = value > other_value ? 1 : value < other_value ? -1 : 0;
            }

            return result;
        }

        /// <summary>
        /// Call once, after all content is appended. It wraps the bytes present at that moment, and
        /// the element offsets recorded earlier already include the 36 bytes it adds. Example: 100
        /// data bytes become 136, with the data at 36..135.
        /// </summary>
        public void InsertHeading()
        {
            Crc32 crc = new Crc32();
            List<byte> heading = new List<byte>();
            
            long timestamp = Utils.GetCurTimeInUnix();

            // Resetting before each use lets one Crc32 produce three independent checksums.
            crc.Reset();
            // This first CRC covers only the data and must be taken before anything is inserted in
            // front of it.
            crc.Append(bytecodeBytes.ToArray());
            UInt32 crc32_of_data = crc.GetCurrentHashAsUInt32();

            bytecodeBytes.InsertRange(0, EmptyBytecodeHash);
            // Written low byte first; once the heading is prepended these sit at 20..23, and the
            // rest of the region keeps the placeholder bytes.
            bytecodeBytes[0] = (byte)crc32_of_data;
            bytecodeBytes[1] = (byte)(crc32_of_data >> 8);
            bytecodeBytes[2] = (byte)(crc32_of_data >> 16);
            bytecodeBytes[3] = (byte)(crc32_of_data >> 24);
 
            // Version (int, 4 bytes) and timestamp (long, 8 bytes) are the 12 bytes the heading
            // CRC covers.
            heading.AddRange(BitConverter.GetBytes(StructureVersion));
            heading.AddRange(BitConverter.GetBytes(timestamp));

            crc.Reset();
            crc.Append(heading.ToArray());
            UInt32 crc32_of_heading = crc.GetCurrentHashAsUInt32();

            heading.AddRange(BitConverter.GetBytes(crc32_of_heading));

            // Covers the hash region plus the data but not the heading, because the heading is
            // inserted only afterwards.
            crc.Reset();
            crc.Append(bytecodeBytes.ToArray());
            UInt32 crc32_all = crc.GetCurrentHashAsUInt32();

            heading.AddRange(BitConverter.GetBytes(crc32_all));

            // Final layout: 0..3 version, 4..11 timestamp, 12..15 heading CRC, 16..19 this last
            // CRC, 20..35 hash region, 36 onwards data.
            bytecodeBytes.InsertRange(0, heading);

            Log.Logger.Debug("Bytecode: " +
                String.Format("StructureVersion={0}, ", Bytecode.StructureVersion) +
                String.Format("timestamp={0}, crc32OfHeading=0x{1:X8}, ", timestamp, crc32_of_heading) +
                String.Format("crc32OfData=0x{0:X8}, byteCodeHash=0x{1:X8}", crc32_all, crc32_of_data));
        }

        /// <summary>
        /// Writes three blocks in the order bool, int, float, each as a UInt16 count followed by
        /// the values: bools take 1 byte, ints and floats 4 bytes. Example: 3 bools, 2 ints and 1
        /// float take 2+3 + 2+8 + 2+4 = 21 bytes. The variable accessors look for this block at
        /// byte 36, so it must be the first thing appended. Each count field is 2 bytes.
        /// </summary>
        public void AddVariables()
        {
            Add((UInt16)arrayOfBoolVariables.Count);
            foreach (bool value in arrayOfBoolVariables)
            {
                Add((byte)(value ? 1 : 0));
            }
            Add((UInt16)arrayOfIntVariables.Count);
            foreach (Int32 value in arrayOfIntVariables)
            {
                Add(value);
            }
            Add((UInt16)arrayOfFloatVariables.Count);
            foreach (float value in arrayOfFloatVariables)
            {
                Add(value);
            }
        }

        public void Add(byte[] values)
        {
            bytecodeBytes.AddRange(values);
        }

        /// <summary>
        /// Repeats a byte; a numberOfBytes of zero or less adds nothing.
        /// </summary>
        public void Add(byte value, int numberOfBytes)
        {
            for (int i = 0; i < numberOfBytes; i++)
            {
                Add(value);
            }
        }

        public void Add(byte value)
        {
            Add(new byte[] { value });
        }

        /// <summary>
        /// The numeric overloads append BitConverter bytes: 4 for Int32, UInt32 and float, 8 for
        /// the 64-bit types, 2 for the 16-bit types. The caller's cast picks the width, e.g.
        /// Add((UInt16)n) writes 2 bytes.
        /// </summary>
        public void Add(Int32 value)
        {
            Add(BitConverter.GetBytes(value));
        }

        public void Add(UInt32 value)
        {
            Add(BitConverter.GetBytes(value));
        }

        public void Add(Int64 value)
        {
            Add(BitConverter.GetBytes(value));
        }

        public void Add(UInt64 value)
        {
            Add(BitConverter.GetBytes(value));
        }

        public void Add(Int16 value)
        {
            Add(BitConverter.GetBytes(value));
        }

        public void Add(UInt16 value)
        {
            Add(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// ToBoolean reads any nonzero byte back as true.
        /// </summary>
        public void AddAsByte(bool value)
        {
            Add((byte)(value ? 1 : 0));
        }

        public void Add(float value)
        {
            Add(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Element indices always take 4 bytes, which matches the ToInt32 read in
        /// ToFunctionArgument.
        /// </summary>
        public void AddElementIndexForBytecode(int id)
        {
            Add(id);
        }

        /// <summary>
        /// One byte holding the FunctionID number.
        /// </summary>
        public void AddCommonPart(FunctionID functionID)
        {
            Add((byte)functionID);
        }

        /// <summary>
        /// The wire codes come from member order (Int=0, Float=1, Bool=2), so reordering the
        /// members changes both what is written and how it is read.
        /// </summary>
        private enum DataType
        {
            Int,
            Float,
            Bool,
        }

        /// <summary>
        /// Throws for anything other than Boolean, Integer or Real; ConvertBackDataType below is
        /// the inverse and throws for any code above 2.
        /// </summary>
        private DataType ConvertDataType(FunctionalElement.DataType dataType)
        {
            switch (dataType)
            {
                case FunctionalElement.DataType.Boolean:
                    return DataType.Bool;
                case FunctionalElement.DataType.Integer:
                    return DataType.Int;
                case FunctionalElement.DataType.Real:
                    return DataType.Float;
                default:
                    throw new ArgumentOutOfRangeException("dataType");
            }
        }

        private FunctionalElement.DataType ConvertBackDataType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Bool:
                    return FunctionalElement.DataType.Boolean;
                case DataType.Int:
                    return FunctionalElement.DataType.Integer;
                case DataType.Float:
                    return FunctionalElement.DataType.Real;
                default:
                    throw new ArgumentOutOfRangeException("dataType");
            }
        }

        public void Add(FunctionalElement.DataType dataType)
        {
            Add((byte)ConvertDataType(dataType));
        }

        /// <summary>
        /// Each argument takes 6 bytes: a 4-byte source element index, a 1-byte output index and a
        /// 1-byte type code. ToFunctionArgument reads them back in the same order.
        /// </summary>
        public void Add(FunctionalElement.FunctionArgument arg)
        {
            AddElementIndexForBytecode(arg.ElementIndexForBytecode);
            Add((byte)arg.OutputIndex);
            Add(arg.DataType);
            Log.Logger.Debug("<-- source=" + arg.ElementIndexForBytecode + ":" + arg.OutputIndex + " (" + ConvertDataType(arg.DataType) + ")");
        }

        /// <summary>
        /// The count is written first as a single byte, which ToListOfFunctionArguments reads back.
        /// </summary>
        public void Add(IList<FunctionalElement.FunctionArgument> arguments)
        {
            Add((byte)arguments.Count);
            foreach (FunctionalElement.FunctionArgument arg in arguments)
            {
                Add(arg);
            }
        }

        /// <summary>
        /// The recorded position is where the element will start after InsertHeading adds its 36
        /// bytes. Example: an element added when Size is 21 is recorded as 57, and
        /// GetFunctionalElementOffset(n) returns the n-th recorded value.
        /// </summary>
        public void Add(FunctionalElement functionalElement, IList<FunctionalElement.FunctionArgument> arguments)
        {
            offsetsOfFunctionalElements.Add(bytecodeBytes.Count + Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash);
            functionalElement.ToBytecode(this, arguments);
        }

        /// <summary>
        /// bool.Parse accepts only "True" or "False", ignoring case and surrounding whitespace, and
        /// throws FormatException for anything else.
        /// </summary>
        public void Store(BooleanVariable variable)
        {
            arrayOfBoolVariables.Add(bool.Parse(variable.InitialValue));
        }

        /// <summary>
        /// Throws on text that is not an integer or is outside the Int32 range.
        /// </summary>
        public void Store(IntegerVariable variable)
        {
            arrayOfIntVariables.Add(Int32.Parse(variable.InitialValue));
        }

        public void Store(RealVariable variable)
        {
            // The text goes through the floating-point string converter with the device culture
            // and is then parsed with that culture's NumberFormat.
            arrayOfFloatVariables.Add(float.Parse((string)Converters.FloatingPointNumberStringConverter.Instance.Convert(variable.InitialValue, null, null, variable.DiagramEntity.Diagram.Device.Culture), variable.DiagramEntity.Diagram.Device.Culture.NumberFormat));
        }

        /// <summary>
        /// Each To* reader reads at offset and advances it by the width it read, so successive
        /// calls step through a record; GetRange throws if fewer bytes remain.
        /// </summary>
        public UInt16 ToUInt16(ref int offset)
        {
            UInt16 value = BitConverter.ToUInt16(bytecodeBytes.GetRange(offset, 2).ToArray(), 0);
            offset += 2;
            return value;
        }

        /// <summary>
        /// Reads the same 2 bytes as ToUInt16 and reinterprets them as a signed value.
        /// </summary>
        public Int16 ToInt16(ref int offset)
        {
            return (Int16)ToUInt16(ref offset);
        }

        public UInt32 ToUInt32(ref int offset)
        {
            UInt32 value = BitConverter.ToUInt32(bytecodeBytes.GetRange(offset, 4).ToArray(), 0);
            offset += 4;
            return value;
        }

        public Int32 ToInt32(ref int offset)
        {
            return (Int32)ToUInt32(ref offset);
        }

        /// <summary>
        /// Same read-and-advance pattern for 1 byte; the indexer throws past the end of the buffer.
        /// </summary>
        public byte ToByte(ref int offset)
        {
            byte value = bytecodeBytes[offset];
            offset += 1;
            return value;
        }

        public bool ToBoolean(ref int offset)
        {
            bool value = bytecodeBytes[offset] != 0;
            offset += 1;
            return value;
        }

        public float ToFloat(ref int offset)
        {
            float value = BitConverter.ToSingle(bytecodeBytes.GetRange(offset, 4).ToArray(), 0);
            offset += 4;
            return value;
        }

        /// <summary>
        /// The From* writers overwrite existing bytes and advance offset. The list indexer never
        /// grows the buffer, so the target bytes must already exist.
        /// </summary>
        public void FromUInt16(UInt16 value, ref int offset)
        {
            byte[] values = BitConverter.GetBytes(value);
            bytecodeBytes[offset++] = values[0];
            bytecodeBytes[offset++] = values[1];
        }

        public void FromInt16(Int16 value, ref int offset)
        {
            byte[] values = BitConverter.GetBytes(value);
            bytecodeBytes[offset++] = values[0];
            bytecodeBytes[offset++] = values[1];
        }

        public void FromUInt32(UInt32 value, ref int offset)
        {
            byte[] values = BitConverter.GetBytes(value);
            bytecodeBytes[offset++] = values[0];
            bytecodeBytes[offset++] = values[1];
            bytecodeBytes[offset++] = values[2];
            bytecodeBytes[offset++] = values[3];
        }

        public void FromInt32(Int32 value, ref int offset)
        {
            byte[] values = BitConverter.GetBytes(value);
            bytecodeBytes[offset++] = values[0];
            bytecodeBytes[offset++] = values[1];
            bytecodeBytes[offset++] = values[2];
            bytecodeBytes[offset++] = values[3];
        }

        public void FromByte(byte value, ref int offset)
        {
            bytecodeBytes[offset++] = value;
        }

        public void FromBoolean(bool value, ref int offset)
        {
            bytecodeBytes[offset++] = (byte)(value ? 1 : 0);
        }

        public void FromFloat(float value, ref int offset)
        {
            byte[] values = BitConverter.GetBytes(value);
            bytecodeBytes[offset++] = values[0];
            bytecodeBytes[offset++] = values[1];
            bytecodeBytes[offset++] = values[2];
            bytecodeBytes[offset++] = values[3];
        }

        /// <summary>
        /// Inverse of Add(FunctionArgument): consumes exactly 6 bytes.
        /// </summary>
        public FunctionalElement.FunctionArgument ToFunctionArgument(ref int offset)
        {
            FunctionalElement.FunctionArgument arg = new FunctionalElement.FunctionArgument();
            arg.ElementIndexForBytecode = ToInt32(ref offset);
            arg.OutputIndex = ToByte(ref offset);
            arg.DataType = ConvertBackDataType((DataType)ToByte(ref offset));
            return arg;
        }

        /// <summary>
        /// Reads a 1-byte count and then that many arguments; a count of zero gives an empty list.
        /// Example: a count of 2 at offset 100 leaves offset at 101 + 12 = 113.
        /// </summary>
        public IList<FunctionalElement.FunctionArgument> ToListOfFunctionArguments(ref int offset)
        {
            IList<FunctionalElement.FunctionArgument> arguments = new List<FunctionalElement.FunctionArgument>();

            int arguments_length = ToByte(ref offset);
            for (int i = 0; i < arguments_length; i++)
            {
                arguments.Add(ToFunctionArgument(ref offset));
            }
            return arguments;
        }

        public FunctionID ToFunctionID(ref int offset)
        {
            return (FunctionID)ToByte(ref offset);
        }

        /// <summary>
        /// Reads the byte at offset as a FunctionID without advancing anything, unlike
        /// ToFunctionID.
        /// </summary>
        public FunctionID GetFunctionID(int offset)
        {
            return (FunctionID)bytecodeBytes[offset];
        }

        /// <summary>
        /// index is the order in which elements were added; an index past the end throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetFunctionalElementOffset(int index)
        {
            return offsetsOfFunctionalElements[index];
        }

        /// <summary>
        /// Out-of-range IDs are ignored silently. The header CRCs are left as they were. Example:
        /// the bool count sits at 36-37, so bool 2 is at 38 + 2 = 40. The skips below read a count
        /// before adding offset, so the 2 bytes the read advanced are kept.
        /// </summary>
        public void SetVariableValue(int variableID, Boolean value)
        {
            int offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;

            if (variableID < ToUInt16(ref offset)) {
                offset += variableID;
                FromBoolean(value, ref offset);
            }
        }

        public void SetVariableValue(int variableID, Int32 value)
        {
            int offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;
            // The count is read first and moves offset, so the sum skips past the bools. Example
            // with 3 bools: offset goes 36 → 38 → 41, where the int count sits; reading that count
            // leaves 43, so int 2 is written at 43 + 8 = 51..54.
            offset = ToUInt16(ref offset) + offset;

            if (variableID < ToUInt16(ref offset)) {
                offset += variableID * 4;
                FromInt32(value, ref offset);
            }
        }

        public void SetVariableValue(int variableID, float value)
        {
            int offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;
            // Example with 3 bools and 2 ints: offset reaches 41, reading the int count leaves 43,
            // and skipping 2 × 4 lands on the float count at 51..52. Float 1 is then at 53 + 4 =
            // 57.
            offset = ToUInt16(ref offset) + offset;
            offset = ToUInt16(ref offset) * 4 + offset;

            if (variableID < ToUInt16(ref offset)) {
                offset += variableID * 4;
                FromFloat(value, ref offset);
            }
        }

        /// <summary>
        /// Returns false when variableID is not below the bool count, so an unknown ID reads the
        /// same as a stored false.
        /// </summary>
        public Boolean GetBooleanVariableValue(int variableID)
        {
            Boolean value = false;

            int offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;
            if (variableID < ToUInt16(ref offset)) {
                offset += variableID;
                value = ToBoolean(ref offset);
            }

            return value;
        }

        /// <summary>
        /// Uses the same offset walk as the Int32 setter and returns 0 for an ID outside the int
        /// block.
        /// </summary>
        public Int32 GetIntegerVariableValue(int variableID)
        {
            Int32 value = 0;

            int offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;
            offset = ToUInt16(ref offset) + offset;
            if (variableID < ToUInt16(ref offset)) {
                offset += variableID * 4;
                value = ToInt32(ref offset);
            }

            return value;
        }

        /// <summary>
        /// Uses the same offset walk as the float setter and returns 0 for an ID outside the float
        /// block.
        /// </summary>
        public float GetRealVariableValue(int variableID)
        {
            float value = 0;

            int offset = Bytecode.OffsetOfBytecodeHash + Bytecode.SizeOfBytecodeHash;
            offset = ToUInt16(ref offset) + offset;
            offset = ToUInt16(ref offset) * 4 + offset;
            if (variableID < ToUInt16(ref offset)) {
                offset += variableID * 4;
                value = ToFloat(ref offset);
            }

            return value;
        }
    }
}
