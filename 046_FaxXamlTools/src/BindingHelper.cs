using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Fax.XamlTools
{
    /// <summary>
    /// Class that contains helper methods used when manipulating WPF DependencyObject objects.
    /// </summary>
    public static class BindingHelper
    {
        /// <summary>
        /// Pairs a dependency property with the name of the public static field that holds it.
        /// </summary>
        private struct DependencyPropertyInfo
        {
            public DependencyProperty Property;
            public string Name;
        }

        /// <summary>Holds properties types with dependency properties.</summary>
        private static readonly Dictionary<Type, List<DependencyPropertyInfo>> CachedDependencyProperties = new Dictionary<Type, List<DependencyPropertyInfo>>();

        /// <summary>
        /// Iterates through all controls within a depedency object and updates any bindings sources.
        /// <para>This essentially calls <see cref="DoUpdateAllBindingSources(DependencyObject, bool, int)"/> on a given dependency object.</para>
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="invalidElementsOnly">if set to <c>true</c> [invalid elements only].</param>
        public static void UpdateAllBindingSources(DependencyObject item, bool invalidElementsOnly = false)
        {
            DoUpdateAllBindingSources(item, invalidElementsOnly, 0);
        }

        /// <summary>
        /// Updates the binding sources.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="onlyIfInvalid">if set to <c>true</c> [only if invalid].</param>
        public static void UpdateBindingSources(FrameworkElement element, bool onlyIfInvalid)
        {
            DoUpdateBindingSources(element, onlyIfInvalid, 0);
        }

        /// <summary>Updates all controls within a dependency object and looks for update errors.
        /// <para>This essentially calls <see cref="DoUpdateBindingSources(FrameworkElement, bool, int)"/> on a given collection of framework elements.</para>
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="invalidElementsOnly">if set to <c>true</c> [invalid elements only].</param>
        /// <param name="depth">The depth.</param>
        private static void DoUpdateAllBindingSources(DependencyObject item, bool invalidElementsOnly, int depth)
        {
            // Each FrameworkElement yielded by the logical tree walk is handled on its own;
            // objects that are not FrameworkElement are never updated.
            foreach (LogicalTreeItem<FrameworkElement> fe in LogicalTreeHelper.EnumerateTree<FrameworkElement>(item, true, null, null, null, null)) // this parses the entire tree looking for valid
            {
                DoUpdateBindingSources(fe.Item, invalidElementsOnly, depth);
            }
        }

        /// <summary>Updates all bindings within an element.</summary>
        /// <param name="element">The element.</param>
        /// <param name="onlyIfInvalid">if set to <c>true</c> [only if invalid].</param>
        /// <param name="depth">The depth.</param>
        private static void DoUpdateBindingSources(FrameworkElement element, bool onlyIfInvalid, int depth)
        {
            bool include = true;

            // With onlyIfInvalid, elements that VisualStateHelper does not report as invalid are
            // skipped, so their pending values are not pushed to the source.
            if (onlyIfInvalid && (!VisualStateHelper.IsInvalid(element)))
            {
                include = false;
            }

            if (include)
            {
                // The property list comes from the per-type cache, so reflection runs once per
                // element type.
                foreach (DependencyPropertyInfo info in GetDependencyProperties(element.GetType()))
                {
                    BindingExpression expr = element.GetBindingExpression(info.Property);

                    // Bindings whose Mode is TwoWay are pushed, and so are those whose Mode is
                    // Default on a property that binds two-way by default (such as TextBox.Text).
                    // OneWay, OneTime and OneWayToSource are left alone.
                    if ((expr != null) && ((expr.ParentBinding.Mode == BindingMode.TwoWay) || ((expr.ParentBinding.Mode == BindingMode.Default) && (info.Property.GetMetadata(element) is FrameworkPropertyMetadata metadata) && metadata.BindsTwoWayByDefault)))
                    {
                        expr.UpdateSource();
                    }
                }
            }
        }

        /// <summary>This method returns a list of BindingErrorInfo's that are derived from a dependency object.
        /// <para>The BindingErrorInfo objects returned are classes that act as property accessors.</para>
        /// </summary>
        /// <param name="item"></param>
        /// <returns>A list of type BindingErrorInfo containing information about the binding errors.</returns>
        public static IList<BindingErrorInfo> GetAllBindingErrorsExperimental(DependencyObject item)
        {
            List<BindingErrorInfo> infos = new List<BindingErrorInfo>();

            // An empty result means no failing binding was found, not that every binding could be
            // checked.
            foreach (LogicalTreeItem<FrameworkElement> fe in LogicalTreeHelper.EnumerateTree<FrameworkElement>(item, true, null, null, null, null)) // this parses the entire tree looking for valid
            {
                infos.AddRange(GetBindingErrorsExperimental(fe.Item));
            }

            return infos;
        }

        /// <summary>This method returns a list of BindingErrorInfo's that are derived from a Frameworkelement.
        /// <para>The BindingErrorInfo objects returned are classes that act as property accessors.</para>
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IList<BindingErrorInfo> GetBindingErrorsExperimental(FrameworkElement element)
        {
            List<BindingErrorInfo> infos = new List<BindingErrorInfo>();

            foreach (DependencyPropertyInfo info in GetDependencyProperties(element.GetType()))
            {
                BindingExpression expr = element.GetBindingExpression(info.Property);

                // Only bindings that IsValidExperimental rejects are reported, each with its
                // element and the Binding behind the expression.
                if (expr != null && !IsValidExperimental(expr))
                {
                    infos.Add(new BindingErrorInfo(element, expr.ParentBinding));
                }
            }

            return infos;
        }

        /// <summary>
        /// Gets a value indicating whether this binding expression is valid.
        /// This is an experimental method that should only be used where its possible to get null reference wheile debugging windows.
        /// </summary>
        /// <param name="bindingExpression">The binding expression.</param>
        /// <returns>
        ///   <c>true</c> if this instance is valid experimental; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidExperimental(BindingExpression bindingExpression)
        {
            // ElementName, RelativeSource and explicit Source bindings resolve against something
            // other than DataItem, so they count as valid without any check.
            if (bindingExpression.ParentBinding.ElementName != null) // not supported yet
            {
                return true;
            }

            if (bindingExpression.ParentBinding.RelativeSource != null) // not supported yet
            {
                return true;
            }

            if (bindingExpression.ParentBinding.Source != null) // not supported yet
            {
                return true;
            }

            object dataItem = bindingExpression.DataItem; // get the property value

            // With no data item yet, the path cannot be walked, so the binding counts as valid.
            if (dataItem == null) // we cannot determine if the value isn't bound until we actually update the binding source
            {
                return true;
            }

            string path = bindingExpression.ParentBinding.Path.Path.Trim();

            // Attached-property steps such as (Grid.Row) and indexers such as Items[0] cannot be
            // resolved by plain property lookup, so any path holding them is treated as valid.
            if (path.IndexOfAny(new char[] { '(', ')', '[', ']' }) > -1) // the path probably contains a converter somewhere, converters cannot be validated by just checking if the path is valid, so we have to assume the binding is valid
            {
                return true;
            }

            // For example, "Customer.Address.City" splits into three names, each looked up on the
            // value of the one before; empty parts from doubled dots are dropped.
            string[] names = path.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string name in names)
            {
                // A null part-way along the chain, such as a null Customer.Address before City,
                // makes the binding invalid.
                if (dataItem == null)
                {
                    return false;
                }

                // Looks for a public instance property by exact, case-sensitive name; fields and
                // unknown names fail the check.
                System.Reflection.PropertyInfo info = dataItem.GetType().GetProperty(name);

                if (info == null)
                {
                    return false;
                }

                // A getter that throws marks the binding invalid rather than passing its exception
                // on.
                try
                {
                    dataItem = info.GetValue(dataItem, null);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the dependency properties linked to a given type.
        /// This uses reflection to find all static dependency properties within a type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>A list of dependency properties.</returns>
        private static IEnumerable<DependencyPropertyInfo> GetDependencyProperties(Type type)
        {
            List<DependencyPropertyInfo> info;

            // The cache is a plain Dictionary with no lock, so calls must not overlap across
            // threads.
            if (!CachedDependencyProperties.TryGetValue(type, out info))
            {
                info = new List<DependencyPropertyInfo>();
                // Static with FlattenHierarchy also yields public static fields declared on base
                // types, so a TextBox gets the Control and FrameworkElement properties too.
                System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);

                foreach (System.Reflection.FieldInfo field in fields)
                {
                    // Only DependencyProperty fields that follow the XxxProperty naming are taken.
                    // The list is cached even when empty, so the type is not scanned again.
                    if (field.FieldType == typeof(DependencyProperty) && field.Name.EndsWith("Property", StringComparison.InvariantCulture))
                    {
                        DependencyPropertyInfo dpInfo = new DependencyPropertyInfo();
                        dpInfo.Property = (DependencyProperty)field.GetValue(null);
                        dpInfo.Name = field.Name;
                        info.Add(dpInfo);
                    }
                }

                CachedDependencyProperties.Add(type, info);
            }

            return info;
        }

        /// <summary>
        /// Gets a value indicating whether a property within a control is bound.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <returns></returns>
        public static bool IsBound(DependencyObject item, System.Reflection.PropertyInfo propertyInfo)
        {
            // Only a FrameworkElement can report a binding expression here; other objects count as
            // unbound.
            if (!(item is FrameworkElement))
            {
                return false;
            }

            // Relies on property Foo being held in a public static field named FooProperty, base
            // types included; a property with no such field counts as unbound.
            System.Reflection.FieldInfo fieldInfo = item.GetType().GetField(propertyInfo.Name + "Property", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);

            if (fieldInfo == null)
            {
                return false;
            }

            BindingExpression bindingExpr = ((FrameworkElement)item).GetBindingExpression((DependencyProperty)fieldInfo.GetValue(item));
            return (bindingExpr != null);
        }

    }
}
