/*
 * One result of LogicalTreeHelper.EnumerateTree: the found item, the object it was reached from
 * (null for the root) and its distance from the root.
 */
using System.Windows;

namespace Fax.XamlTools
{
    public class LogicalTreeItem<T>
    {
        public T Item { get; private set; }

        public DependencyObject Parent { get; private set; }

        public int Depth { get; private set; }

        public string Extra { get; set; }

        public LogicalTreeItem(T item, DependencyObject parent, int depth)
        {
            Item = item;
            Parent = parent;
            Depth = depth;
        }
    }
}
