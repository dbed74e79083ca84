namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Line thicknesses by index, like DashStyles for dashes.
    /// </summary>
    public class LineThickness
    {
        private static readonly double[] thicknesses = { 1, 2, 3, 4, 5 };

        /// <summary>
        /// An index outside the table gives null.
        /// </summary>
        public static double? GetThicknessByIndex(int index)
        {
            if (index >= 0 && index < thicknesses.Length)
            {
                return thicknesses[index];
            }
            return null;
        }

        /// <summary>
        /// Exact match only, otherwise null.
        /// </summary>
        public static int? GetIndexByThickness(double thickness)
        {
            for (int i = 0; i < thicknesses.Length; i++)
            {
                if (thicknesses[i] == thickness)
                {
                    return i;
                }
            }
            return null;
        }
    }
}
