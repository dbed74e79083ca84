/*
 * Fixed ascending table of 26 font sizes with lookups in both directions. GetIndexBySize gives
 * null for a size not in the table, e.g. 15, and GetSizeByIndex gives null outside 0..25.
 */
namespace Tumbleweed.Helpers
{
    public class FontSizes
    {
        public static readonly double[] Sizes = new double[] { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 40, 44, 48, 54, 72 };

        public static int? GetIndexBySize(double size)
        {
            int? index = null;

            // The match is exact double equality, so 12.5 or a computed 11.999 finds nothing.
            for (int i = 0; index == null && i < Sizes.Length; i++)
            {
                if (size == Sizes[i])
                {
                    index = i;
                }
            }
            return index;
        }

        public static double? GetSizeByIndex(int index)
        {
            double? size = null;

            if (index >= 0 && index < Sizes.Length)
            {
                size = Sizes[index];
            }
            return size;
        }
    }
}
