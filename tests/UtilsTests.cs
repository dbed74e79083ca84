using System;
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
    }
}
