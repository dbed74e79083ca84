using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Common helpers: byte dump, Unix time, decimal separator and visual-tree search.
    /// </summary>
    public static class Utils
    {
        public static string DumpBytes(byte[] bytes)
        {
            return DumpBytes(bytes, "{0:X2}", 0, bytes.Length);
        }

        /// <summary>
        /// Bytes index to index + count - 1, separated by spaces, 16 to a line.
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
        /// Seconds since 1970-01-01 UTC to a UTC date.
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
        /// Replaces the point and the comma in a number with the culture's decimal separator.
        /// </summary>
        public static string ReplaceNumberDecimalSeparator(string number, CultureInfo culture)
        {
            if (number == null)
                return null;
            string separator = culture.NumberFormat.NumberDecimalSeparator;
            return number.Replace(".", separator).Replace(",", separator);
        }

        /// <summary>
        /// The first descendant of type T in the visual tree below the element (breadth-first), or null.
        /// </summary>
        public static T GetFirstChild<T>(this DependencyObject element)
        {
            return GetChildren<T>(element).FirstOrDefault();
        }

        /// <summary>
        /// All descendants of type T in the visual tree below the element, breadth-first; none below null.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject element)
        {
            if (element == null)
                yield break;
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
