/*
 * Wraps one DependencyObject and exposes its WPF visual-tree children and parent through
 * ILinqTree. Parent is null at the root of the tree.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;

namespace Tumbleweed.Helpers
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        DependencyObject _item;
        
        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        public IEnumerable<DependencyObject> Children()
        {
            // The child count is taken when enumeration begins, and each new enumeration queries
            // VisualTreeHelper again.
            int childrenCount = VisualTreeHelper.GetChildrenCount(_item);
            
            for (var i = 0; i < childrenCount; i++)
                yield return VisualTreeHelper.GetChild(_item, i);
        }
        
        public DependencyObject Parent 
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
