using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Общие вспомогательные функции: дамп байтов, время Unix, разделитель дробной части и поиск
    /// в визуальном дереве.
    /// </summary>
    public static class Utils
    {
        public static string DumpBytes(byte[] bytes)
        {
            return DumpBytes(bytes, "{0:X2}", 0, bytes.Length);
        }

        /// <summary>
        /// Байты с index по index + count - 1 через пробел, по 16 в строке.
        /// </summary>
        public static string DumpBytes(byte[] bytes, string format, int index, int count)
        {
            StringBuilder sb = new StringBuilder();
            int end = Math.Min(bytes.Length, index + count);
            for (int i = index; i < end; i++)
            {
                sb.AppendFormat(format, bytes[i]);
                sb.Append((i - index) % 16 == 15 ? "\n" : " ");
            }
            return sb.ToString();
        }

        public static long GetCurTimeInUnix()
        {
            return DateTimeToUnixTime(DateTime.UtcNow);
        }

        /// <summary>
        /// Секунды от 1970-01-01 UTC в дату UTC.
        /// </summary>
        public static DateTime UnixTimeToDateTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
        }

        public static long DateTimeToUnixTime(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Заменяет точку и запятую в числе на разделитель дробной части культуры.
        /// </summary>
        public static string ReplaceNumberDecimalSeparator(string number, CultureInfo culture)
        {
            if (number == null)
                return null;
            string separator = culture.NumberFormat.NumberDecimalSeparator;
            return number.Replace(".", separator).Replace(",", separator);
        }

        /// <summary>
        /// Первый потомок типа T в визуальном дереве ниже элемента (обход в ширину), или null.
        /// </summary>
        public static T GetFirstChild<T>(this DependencyObject element)
        {
            return GetChildren<T>(element).FirstOrDefault();
        }

        /// <summary>
        /// Все потомки типа T в визуальном дереве ниже элемента, в порядке обхода в ширину.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject element)
        {
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                foreach (DependencyObject child in new VisualTreeAdapter(queue.Dequeue()).Children())
                {
                    if (child is T found)
                        yield return found;
                    queue.Enqueue(child);
                }
            }
        }
    }
}
