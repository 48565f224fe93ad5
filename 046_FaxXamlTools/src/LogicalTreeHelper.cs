/*
 * Walks a WPF element tree depth-first and lazily, yielding each node of type T together with the
 * object it was reached from and its depth. A node's children come from two reflected properties,
 * read in order: a header property and then the content property named by the type's
 * ContentPropertyAttribute. Callers may replace either lookup with a getter delegate, and may veto
 * a read value with a filter delegate. EnumerateObject then turns each surviving value into child
 * objects, whether it is an ItemCollection, another sequence, a single UIElement, or, failing
 * those, the owner's first visual child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Fax.XamlTools
{
    /// <summary>
    /// Returns the property to read from an item; a null return makes GetHeader or GetContent give
    /// null, so that property adds no children.
    /// </summary>
    public delegate PropertyInfo LogicalTreeChildGetter(DependencyObject item);

    /// <summary>
    /// Returning false makes FilterValue return null, so the value read through p adds no children
    /// of item.
    /// </summary>
    public delegate bool LogicalTreeChildFilter(DependencyObject item, PropertyInfo p, object value);

    public static class LogicalTreeHelper
    {
        /// <summary>
        ///     Enumerates recursively all "items" in a logical tree using a custom way to
        ///     enumerating children.
        /// </summary>
        public static IEnumerable<LogicalTreeItem<T>> EnumerateTree<T>(DependencyObject item,
            bool includeInitialItem = true,
            LogicalTreeChildGetter headerGetter = null, LogicalTreeChildFilter headerFilter = null,
            LogicalTreeChildGetter contentGetter = null, LogicalTreeChildFilter contentFilter = null) where T : DependencyObject
        {
            // The root starts with no parent at depth 0, so a yielded root has Parent null and
            // Depth 0.
            return EnumerateTree<T>(item, null, 0, includeInitialItem, headerGetter, headerFilter, contentGetter, contentFilter);
        }

        /// <summary>
        ///     Enumerates recursively all "items" in a logical tree using a custom way to
        ///     enumerating children.
        /// </summary>
        private static IEnumerable<LogicalTreeItem<T>> EnumerateTree<T>(DependencyObject item, DependencyObject parent, int depth,
            bool includeInitialItem = true, 
            LogicalTreeChildGetter headerGetter = null, LogicalTreeChildFilter headerFilter = null,
            LogicalTreeChildGetter contentGetter = null, LogicalTreeChildFilter contentFilter = null) where T : DependencyObject
        {
            // Only the root honours includeInitialItem, because the recursive calls always pass
            // true; nodes that are not T are not yielded, but their children are still walked.
            if (includeInitialItem)
            {
                var result = item as T;
                if (result != null)
                {
                    yield return new LogicalTreeItem<T>(result, parent, depth);
                }
            }
            // Children sit one level below their parent: root 0, children 1, grandchildren 2.
            depth++;
            foreach (var child in EnumerateChildren(item, headerGetter, headerFilter, contentGetter, contentFilter))
            {
                // Each child becomes the parent of its own results, and the same getters and
                // filters are passed down the whole walk.
                foreach (var childResult in EnumerateTree<T>(child, item, depth, true, 
                    headerGetter, headerFilter, contentGetter, contentFilter))
                {
                    yield return childResult;
                }
            }
        }

        /// <summary>
        /// Header-derived children are yielded before content-derived ones; passing a filter that
        /// returns false for one property limits the walk to the other.
        /// </summary>
        public static IEnumerable<DependencyObject> EnumerateChildren(DependencyObject item,
            LogicalTreeChildGetter headerGetter = null, LogicalTreeChildFilter headerFilter = null,
            LogicalTreeChildGetter contentGetter = null, LogicalTreeChildFilter contentFilter = null)
        {
            var header = GetHeader(item, headerFilter, headerGetter);
            foreach (var child in EnumerateObject(item, header))
            {
                yield return child;
            }
            var content = GetContent(item, contentFilter, contentGetter);
            foreach (var child in EnumerateObject(item, content))
            {
                yield return child;
            }
        }

        public static object GetContent(DependencyObject item, LogicalTreeChildFilter filter = null,
            LogicalTreeChildGetter customGetter = null)
        {
            // A custom getter replaces the default lookup for every item, not only those without a
            // content attribute.
            var contentProperty = customGetter != null ? customGetter(item) : GetContentProperty(item);
            if (contentProperty == null) return null;

            var contentValue = contentProperty.GetValue(item, null);
            return FilterValue(item, contentProperty, contentValue, filter);
        }

        public static object GetHeader(DependencyObject item, LogicalTreeChildFilter filter = null,
            LogicalTreeChildGetter customGetter = null)
        {
            var headerProperty = customGetter != null ? customGetter(item) : GetHeaderProperty(item);
            if (headerProperty == null) return null;

            var header = headerProperty.GetValue(item, null);
            return FilterValue(item, headerProperty, header, filter);
        }

        /// <summary>
        /// HeaderedContentControl, HeaderedItemsControl and DataGridColumn each expose a Header
        /// property; any other type gives null and has no header children.
        /// </summary>
        public static PropertyInfo GetHeaderProperty(DependencyObject item)
        {
            if (item is HeaderedContentControl)
            {
                return item.GetType().GetProperty("Header");
            }
            if (item is HeaderedItemsControl)
            {
                return item.GetType().GetProperty("Header");
            }
            if (item is DataGridColumn)
            {
                return item.GetType().GetProperty("Header");
            }
            return null;
        }

        public static PropertyInfo GetContentProperty(DependencyObject item)
        {
            Type type = item.GetType();
            // Inherited attributes are included, so a content property declared on a base class is
            // found for derived types.
            var attributes = type.GetCustomAttributes(/*inherit*/true);
            var contentProperty = attributes.OfType<ContentPropertyAttribute>().FirstOrDefault();
            if (contentProperty != null)
            {
                // Type.GetProperty returns null when no public property has that name, which
                // GetContent treats as having no content.
                return type.GetProperty(contentProperty.Name);
            }
            return null;
        }

        private static object FilterValue(DependencyObject item, PropertyInfo propertyInfo, object value, LogicalTreeChildFilter filter)
        {
            // Without a filter every value is kept.
            var include = filter != null ? filter(item, propertyInfo, value) : true;
            if (!include) return null;
            return value;
        }

        public static IEnumerable<DependencyObject> EnumerateObject(DependencyObject owner, object something)
        {
            if (something == null)
            {
                yield break;
            }
            // ItemCollection is handled before the general IEnumerable case so that plain data
            // items of an ItemsControl can be mapped to their generated containers.
            var collection = something as ItemCollection;
            if (collection != null)
            {
                foreach (var collectionItem in collection)
                {
                    var item = collectionItem;
                    if ((owner as ItemsControl) != null && !(item is DependencyObject))
                    {
                        var itemsControl = (ItemsControl)owner;
                        var generator = itemsControl.ItemContainerGenerator;
                        if (generator == null) throw new InvalidOperationException("ItemContainerGenerator was null.");

                        // ContainerFromItem returns null for items whose container has not been
                        // generated, and those items are skipped.
                        DependencyObject dependencyObject = generator.ContainerFromItem(item);
                        if (dependencyObject == null)
                        {
                            continue;
                        }
                        yield return dependencyObject;
                        continue;
                    }
                    // Items that are already DependencyObjects are yielded as they are.
                    yield return (DependencyObject)item;
                    continue;
                }
                yield break;
            }

            // Strings are excluded because they enumerate as characters; other sequences yield
            // only their DependencyObject members and drop everything else.
            var enumerable = something is string ? null : something as IEnumerable;
            if (enumerable != null)
            {
                foreach (var enumerableItem in enumerable.OfType<DependencyObject>())
                {
                    yield return enumerableItem;
                }
                yield break;
            }

            // A single UIElement value is itself the child; a DependencyObject that is not a
            // UIElement falls through to the visual-tree case below.
            var dep = something as UIElement;
            if (dep != null)
            {
                yield return dep;
                yield break;
            }

            // For any other non-null value, such as text content, the walk continues through the
            // owner's first visual child; if the owner has no visual children yet, nothing is
            // yielded.
            if (VisualTreeHelper.GetChildrenCount(owner) > 0)
            {
                var child = VisualTreeHelper.GetChild(owner, 0);
                yield return child;
            }
        }

    }
}
