namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Толщины линий по индексу, как DashStyles для штрихов.
    /// </summary>
    public class LineThickness
    {
        private static readonly double[] thicknesses = { 1, 2, 3, 4, 5 };

        /// <summary>
        /// Индекс вне таблицы даёт null.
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
        /// Только точное совпадение, иначе null.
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
