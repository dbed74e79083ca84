using System.Collections.Generic;

namespace Tumbleweed.Helpers
{
    /// <summary>
    /// A tree that can be walked down (Children) and up (Parent).
    /// </summary>
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();

        T Parent { get; }
    }
}
