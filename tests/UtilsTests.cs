using System;
using System.Globalization;
using Tumbleweed.Helpers;
using Xunit;

namespace Tumbleweed.Tests
{
    public class UtilsTests
    {
        // The diagram heading stores the save time in Unix seconds (DeviceViewModel.XmlDataToBytes),
        // and reads it back on opening.
        [Fact]
        public void UnixTimeRoundTripKeepsTheSecond()
        {
            DateTime saved = new DateTime(2026, 12, 14, 1, 2, 3, DateTimeKind.Utc);

            long unixTime = Utils.DateTimeToUnixTime(saved);

            Assert.Equal(1797210123L, unixTime);
            Assert.Equal(saved, Utils.UnixTimeToDateTime(unixTime));
        }

        // The text of a real constant or variable is brought to the culture's separator and
        // parsed in that culture (RealConstant.ToBytecode, Bytecode.Store, diagram loading via
        // FloatingPointNumberStringConverter): both dot and comma are replaced, otherwise "1,5" gives 15.
        [Fact]
        public void BothDecimalSeparatorsBecomeTheSeparatorOfTheCulture()
        {
            CultureInfo russian = CultureInfo.GetCultureInfo("ru-RU");

            Assert.Equal(1.5f, float.Parse(Utils.ReplaceNumberDecimalSeparator("1.5", russian), russian));
            Assert.Equal(1.5f, float.Parse(Utils.ReplaceNumberDecimalSeparator("1,5", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        }
    }
}
