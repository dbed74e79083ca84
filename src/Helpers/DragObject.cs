/*
 * Plain holder for a content Type and an optional WPF Size; both start null.
 */
using System.Windows;
using System;

namespace Tumbleweed.Helpers
{
    public class DragObject
    {
        public Type ContentType
        {
            get;
            set;
        }

        public Size? DesiredSize
        {
            get;
            set;
        }
    }
}
