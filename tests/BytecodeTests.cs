using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Linq;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Helpers;
using Xunit;

namespace Tumbleweed.Tests
{
    public class BytecodeTests
    {
        private static FunctionalElement.FunctionArgument Argument(int elementIndex, int outputIndex, FunctionalElement.DataType dataType)
        {
            return new FunctionalElement.FunctionArgument { ElementIndexForBytecode = elementIndex, OutputIndex = outputIndex, DataType = dataType };
        }

        // Heading: version, time, CRC of the first 12 bytes, CRC of the hash with the body; hash: CRC of the body in bytes 0-3.
        // The device sends these 16 hash bytes, and by them ProjectViewModel recognises its program.
        [Fact]
        public void HeadingCarriesVersionCrcsAndHashOfTheBody()
        {
            var bytecode = new Bytecode();
            bytecode.AddVariables();
            bytecode.Add((uint)1);
            bytecode.AddCommonPart(Bytecode.FunctionID.And);
            bytecode.Add(new List<FunctionalElement.FunctionArgument> { Argument(3, 1, FunctionalElement.DataType.Real) });
            byte[] body = bytecode.GetBytes();

            bytecode.InsertHeading();
            byte[] bytes = bytecode.GetBytes();

            Assert.Equal(Bytecode.StructureVersion, BitConverter.ToInt32(bytes, 0));
            Assert.InRange(BitConverter.ToInt64(bytes, 4), Utils.GetCurTimeInUnix() - 5, Utils.GetCurTimeInUnix());
            Assert.Equal(Crc32.HashToUInt32(bytes.AsSpan(0, 12)), BitConverter.ToUInt32(bytes, 12));
            Assert.Equal(Crc32.HashToUInt32(bytes.AsSpan(Bytecode.OffsetOfBytecodeHash)), BitConverter.ToUInt32(bytes, 16));
            Assert.Equal(Crc32.HashToUInt32(body), BitConverter.ToUInt32(bytes, Bytecode.OffsetOfBytecodeHash));
            Assert.Equal(new byte[12], bytes.Skip(24).Take(12));
            Assert.Equal(body, bytes.Skip(36));

            var hash = new byte[Bytecode.SizeOfBytecodeHash];
            bytecode.CopyBytecodeHashTo(hash);
            // On opening a project the hash is taken from the saved Project.Bytecode (ProjectViewModel.Initialize).
            var reopenedHash = new byte[Bytecode.SizeOfBytecodeHash];
            Bytecode.CopyBytecodeHash(bytes, Bytecode.OffsetOfBytecodeHash, reopenedHash, 0);
            Assert.Equal(hash, reopenedHash);
            Assert.Equal(0, Bytecode.CompareBytecodeHashes(bytes, Bytecode.OffsetOfBytecodeHash, hash, 0));
            hash[0]++;
            Assert.NotEqual(0, Bytecode.CompareBytecodeHashes(bytes, Bytecode.OffsetOfBytecodeHash, hash, 0));

            // The element record is read from the same place: function code, then the argument list.
            int offset = 36 + 6 + 4;
            Assert.Equal(Bytecode.FunctionID.And, bytecode.ToFunctionID(ref offset));
            var argument = Assert.Single(bytecode.ToListOfFunctionArguments(ref offset));
            Assert.Equal((3, 1, FunctionalElement.DataType.Real), (argument.ElementIndexForBytecode, argument.OutputIndex, argument.DataType));
            Assert.Equal(bytes.Length, offset);
            // Device format: argument count, element index (4 bytes), output number, type code (Float = 1).
            Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 1, 1 }, bytes.Skip(36 + 6 + 4 + 1));
        }

        // Variables come first in the body; reading and writing by number must skip the counts
        // and values of the earlier types.
        [Fact]
        public void VariablesAreReadAndWrittenBehindTheCountsOfEarlierTypes()
        {
            var bytecode = new Bytecode();
            bytecode.Add((UInt16)2);
            bytecode.AddAsByte(false);
            bytecode.AddAsByte(true);
            bytecode.Add((UInt16)2);
            bytecode.Add(10);
            bytecode.Add(20);
            bytecode.Add((UInt16)1);
            bytecode.Add(1.5f);
            bytecode.InsertHeading();

            bytecode.SetVariableValue(0, 30);
            bytecode.SetVariableValue(0, 2.5f);

            Assert.True(bytecode.GetBooleanVariableValue(1));
            Assert.Equal(30, bytecode.GetIntegerVariableValue(0));
            Assert.Equal(20, bytecode.GetIntegerVariableValue(1));
            Assert.Equal(2.5f, bytecode.GetRealVariableValue(0));
        }
    }
}
