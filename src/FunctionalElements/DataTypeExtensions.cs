using System;
using Tumbleweed.FunctionalElements;

namespace Tumbleweed.Extensions
{
    /// <summary>
    /// Размеры полей записи элемента, которую пишет ToBytecode.
    /// </summary>
    internal static class DataTypeExtensions
    {
        /// <summary>
        /// Boolean и код функции занимают 1 байт, Integer и Real - 4 байта.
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
