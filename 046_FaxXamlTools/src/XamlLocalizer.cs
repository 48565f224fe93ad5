using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fax.Localization;

namespace Fax.XamlTools
{
    /// <summary>
    /// Which parts of an element <see cref="Localization.AutoModeProperty"/> localizes; the values
    /// are those of <see cref="TreeLocalizerItemMode"/>.
    /// </summary>
    [Flags]
    public enum XamlLocalizerMode
    {
        None = TreeLocalizerItemMode.None,
        Item = TreeLocalizerItemMode.Item,
        Children = TreeLocalizerItemMode.Children,
        All = Item | Children
    }

    /// <summary>
    /// Localizes a WPF element tree (see <see cref="Localization"/>): the texts of named elements,
    /// keyed by the element names below the root, the way <c>WindowsFormsLocalizer</c> does for
    /// Windows Forms. Data-bound texts are left alone.
    /// </summary>
    public class XamlLocalizer : TreeLocalizer<DependencyObject>
    {
        private static readonly DependencyProperty[] TextProperties =
        {
            Window.TitleProperty, TextBlock.TextProperty, ContentControl.ContentProperty,
            HeaderedContentControl.HeaderProperty, HeaderedItemsControl.HeaderProperty, FrameworkElement.ToolTipProperty
        };

        public XamlLocalizer()
        {
            DefaultItemMode = TreeLocalizerItemMode.Item | TreeLocalizerItemMode.Children;
        }

        protected override void LocalizeItem(DependencyObject item, TreeLocalizerKey<DependencyObject> key)
        {
            // Unnamed elements have no key of their own and are skipped.
            if (GetName(item) == null)
                return;
            foreach (var property in TextProperties)
            {
                if (!property.OwnerType.IsInstanceOfType(item) || BindingOperations.IsDataBound(item, property))
                    continue;
                var text = item.GetValue(property) as string;
                if (string.IsNullOrEmpty(text))
                    continue;
                var localized = LocalizeText(key + property.Name, text);
                if (localized != text)
                    item.SetValue(property, localized);
            }
        }

        protected override void LocalizeContents(DependencyObject item, TreeLocalizerKey<DependencyObject> key)
        {
        }

        protected override void GetRootInfo(DependencyObject root, out string pool, out string key)
        {
            var rootType = root.GetType();
            pool = rootType.Namespace;
            var element = root as FrameworkElement;
            key = element != null && !string.IsNullOrEmpty(element.Name) ? element.Name : rootType.Name;
        }

        public override string GetName(DependencyObject item)
        {
            if (item == Root)
                return ""; // The root is represented by the pool and key.
            var element = item as FrameworkElement;
            return element != null && !string.IsNullOrEmpty(element.Name) ? element.Name : null;
        }

        public override IEnumerable<DependencyObject> EnumerateChildren(DependencyObject item)
        {
            return LogicalTreeHelper.EnumerateChildren(item);
        }
    }
}
