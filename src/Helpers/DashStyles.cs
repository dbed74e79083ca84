/*
 * Keeps a fixed table of two-number dash patterns and converts between row indexes and WPF
 * DoubleCollection dash arrays, so a line style can be stored as an integer; lookups return null
 * on a miss.
 */
using System.Windows.Media;

namespace Tumbleweed.Helpers
{
    public class DashStyles
    {
        private static readonly int[,] dashes = { { 100, 0 },{ 1, 2 },{ 1, 3 },{ 1, 4 },{ 2, 3 } };

        public static DoubleCollection[] Dashes
        {
            get
            {
                // Length of the 5×2 array counts all ten cells, so halving it gives the five rows;
                // a fresh set of collections is built on every read.
                DoubleCollection[] dsArray = new DoubleCollection[dashes.Length / 2];
                for (int i = 0; i < dashes.Length / 2; i++)
                {
                    dsArray[i] = new DoubleCollection();
                    dsArray[i].Add(dashes[i, 0]);
                    dsArray[i].Add(dashes[i, 1]);
                }

                return dsArray;
            }
        }

        public static int? GetIndexByDashStyle(DoubleCollection dashStyle)
        {
            int? index = null;

            if (dashStyle != null && dashStyle.Count == 2)
            {
                for (int i = 0; index == null && i < dashes.Length / 2; i++)
                {
                    // Entries are truncated to int, so 1.9 compares as 1; only collections of
                    // exactly two values can match.
                    if ((int) dashStyle[0] == dashes[i, 0] && (int) dashStyle[1] == dashes[i, 1])
                    {
                        index = i;
                    }
                }
            }

            return index;
        }

        public static DoubleCollection GetDashStyleByIndex(int index)
        {
            DoubleCollection dashStyle = null;

            if (index >= 0 && index < dashes.Length / 2)
            {
                dashStyle = new DoubleCollection();
                dashStyle.Add(dashes[index, 0]);
                dashStyle.Add(dashes[index, 1]);
            }

            return dashStyle;
        }
    }
}
