using System.Collections.Generic;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// Дерево, по которому можно пройти вниз (Children) и вверх (Parent).
    /// </summary>
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();

        T Parent { get; }
    }
}
