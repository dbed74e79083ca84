/*
 * Maps between a fixed palette of WPF brushes and their array positions, so a brush can be saved
 * as an integer and restored; both lookups return null rather than throwing.
 */
using System.Windows.Media;

namespace Tumbleweed.Helpers
{
    public class Colors
    {
        #region BrushColors

        public static readonly SolidColorBrush[] BrushColors = { 
            Brushes.Transparent, Brushes.Black, Brushes.White, Brushes.Aqua, Brushes.Blue, Brushes.Red, Brushes.Green, Brushes.Yellow
        };

        public static int? GetIndexByBrush(SolidColorBrush brush)
        {
            int? index = null;
            
            if (brush != null)
            {
                // ToString comparison matches by colour, not by instance; the loop stops at the
                // first hit, and a null or unlisted brush yields null.
                for (int i = 0; index == null && i < BrushColors.Length; i++)
                {
                    if (brush.ToString() == BrushColors[i].ToString())
                    {
                        index = i;
                    }
                }
            }

            return index;
        }

        public static SolidColorBrush GetBrushByIndex(int index)
        {
            SolidColorBrush brush = null;

            if (index >= 0 && index < BrushColors.Length)
            {
                brush = BrushColors[index];
            }

            return brush;
        }

        #endregion
    }
}
