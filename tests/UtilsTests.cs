using System;
using System.Globalization;
using Tumbleweed.Helpers;
using Xunit;

namespace Tumbleweed.Tests
{
    public class UtilsTests
    {
        // Заголовок схемы хранит время сохранения в секундах Unix (DeviceViewModel.XmlDataToBytes),
        // а при открытии читает его обратно.
        [Fact]
        public void UnixTimeRoundTripKeepsTheSecond()
        {
            DateTime saved = new DateTime(2026, 12, 14, 1, 2, 3, DateTimeKind.Utc);

            long unixTime = Utils.DateTimeToUnixTime(saved);

            Assert.Equal(1797210123L, unixTime);
            Assert.Equal(saved, Utils.UnixTimeToDateTime(unixTime));
        }

        // Текст вещественной константы или переменной приводится к разделителю культуры и
        // разбирается в ней же (RealConstant.ToBytecode, Bytecode.Store, загрузка схемы через
        // FloatingPointNumberStringConverter): точка и запятая заменяются обе, иначе "1,5" даёт 15.
        [Fact]
        public void BothDecimalSeparatorsBecomeTheSeparatorOfTheCulture()
        {
            CultureInfo russian = CultureInfo.GetCultureInfo("ru-RU");

            Assert.Equal(1.5f, float.Parse(Utils.ReplaceNumberDecimalSeparator("1.5", russian), russian));
            Assert.Equal(1.5f, float.Parse(Utils.ReplaceNumberDecimalSeparator("1,5", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        }
    }
}
