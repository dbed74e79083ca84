using System;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Один блок библиотеки: ключ рисунка, название, раздел справки, тип элемента и размер.
    /// </summary>
    public class ToolBoxData
    {
        public string DrawingKey { get; }
        public string Name { get; }
        public string HelpTopic { get; }
        public Type ElementType { get; }
        public double Width { get; }
        public double Height { get; }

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
