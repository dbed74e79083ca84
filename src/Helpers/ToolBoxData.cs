/*
 * Carries fixed data for one toolbox entry: the constructor sets each value once, and the get-only
 * properties only read it afterwards.
 */
using System;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// One library block: drawing key, name, help topic, element type and size.
    /// </summary>
    public class ToolBoxData
    {
        public string DrawingKey { get; }
        public string Name { get; }
        public string HelpTopic { get; }
        public Type ElementType { get; }
        public double Width { get; }
        public double Height { get; }

        /// <summary>
        /// Arguments are stored exactly as given, with no checks for null strings, a null type or
        /// negative sizes.
        /// </summary>
        public ToolBoxData(string drawingKey, string name, string helpTopic, Type elementType, double width, double height)
        {
            DrawingKey = drawingKey;
            Name = name;
            HelpTopic = helpTopic;
            ElementType = elementType;
            Width = width;
            Height = height;
        }
    }
}
