using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Linq;
using Tumbleweed.Extensions;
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

        // Заголовок: версия, время, CRC первых 12 байт, CRC хэша с телом; хэш: CRC тела в байтах 0-3.
        // Устройство присылает эти 16 байт хэша, и по ним ProjectViewModel узнаёт свою программу.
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
            // При открытии проекта хэш берётся из сохранённого Project.Bytecode (ProjectViewModel.Initialize).
            var reopenedHash = new byte[Bytecode.SizeOfBytecodeHash];
            Bytecode.CopyBytecodeHash(bytes, Bytecode.OffsetOfBytecodeHash, reopenedHash, 0);
            Assert.Equal(hash, reopenedHash);
            Assert.Equal(0, Bytecode.CompareBytecodeHashes(bytes, Bytecode.OffsetOfBytecodeHash, hash, 0));
            hash[0]++;
            Assert.NotEqual(0, Bytecode.CompareBytecodeHashes(bytes, Bytecode.OffsetOfBytecodeHash, hash, 0));

            // Запись элемента читается с того же места: код функции, затем список аргументов.
            int offset = 36 + 6 + 4;
            Assert.Equal(Bytecode.FunctionID.And, bytecode.ToFunctionID(ref offset));
            var argument = Assert.Single(bytecode.ToListOfFunctionArguments(ref offset));
            Assert.Equal((3, 1, FunctionalElement.DataType.Real), (argument.ElementIndexForBytecode, argument.OutputIndex, argument.DataType));
            Assert.Equal(bytes.Length, offset);
            // Формат устройства: число аргументов, индекс элемента (4 байта), номер выхода, код типа (Float = 1).
            Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 1, 1 }, bytes.Skip(36 + 6 + 4 + 1));
        }

        // Переменные идут первыми в теле; чтение и запись по номеру должны пропускать счётчики
        // и значения предыдущих типов.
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

        // Размеры SizeOf, которыми модели элементов шагают по записи, совпадают с тем, что пишет
        // Bytecode: запись формирователя импульса кончается байтом выхода.
        [Fact]
        public void SizesStepOverARecordWithTwoReferences()
        {
            var bytecode = new Bytecode();
            bytecode.AddCommonPart(Bytecode.FunctionID.RisingEdgePulseShaper);
            bytecode.Add(Argument(0, 0, FunctionalElement.DataType.Boolean));
            bytecode.Add(Argument(1, 0, FunctionalElement.DataType.Real));
            bytecode.Add(0);
            bytecode.AddAsByte(false);
            bytecode.AddAsByte(true);

            int offset = FunctionalElement.DataType.Function.SizeOf() + FunctionalElement.StatesOfReferences.SizeOf()
                + FunctionalElement.DataType.Real.SizeOf() + FunctionalElement.DataType.Boolean.SizeOf();

            Assert.Equal(bytecode.Size - 1, offset);
            Assert.True(bytecode.ToBoolean(ref offset));
        }
    }
}
