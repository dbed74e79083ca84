using System;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.Extensions
{
    /// <summary>
    /// Sizes of the fields of the element record that ToBytecode writes.
    /// </summary>
    internal static class DataTypeExtensions
    {
        /// <summary>
        /// Boolean and the function code take 1 byte, Integer and Real 4 bytes.
        /// </summary>
        public static int SizeOf(this FunctionalElement.DataType dataType)
        {
            switch (dataType)
            {
                case FunctionalElement.DataType.Boolean:
                case FunctionalElement.DataType.Function:
                    return 1;
                case FunctionalElement.DataType.Integer:
                case FunctionalElement.DataType.Real:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType));
            }
        }
    }
}
