/*
 * Holds a fixed, shared list of the allowed input counts, from two through nine.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tumbleweed.Helpers
{
    public class LogicElementCfg
    {
        public static readonly int[] NumberOfInputs = { 2, 3, 4, 5, 6, 7, 8, 9 };
    }
}
