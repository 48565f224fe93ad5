using Fax.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Fax.XamlTools
{
    /// <summary>
    /// XAML localization behavior
    /// </summary>
    public class Localization : DependencyObject
    {
        #region Static localizer services

        /// <summary>
        /// One localizer per element type, keyed by full type name, so every instance of a screen
        /// type shares its cached data.
        /// </summary>
        private static readonly Dictionary<string, XamlLocalizer> localizers = new Dictionary<string, XamlLocalizer>();

        /// <summary>
        /// Removes all cached localizer data
        /// </summary>
        public static void Clear()
        {
            foreach (XamlLocalizer localizer in localizers.Values)
            {
                localizer.Clear();
            }
        }

        #endregion

        #region AttachedProperty Automatic

        public static readonly DependencyProperty AutomaticProperty =
            DependencyProperty.RegisterAttached("Automatic",
            typeof(bool),
            typeof(Localization),
            new PropertyMetadata(false, AutomaticPropertyChanged));

        public static bool GetAutomatic(FrameworkElement element)
        {
            return (bool)element.GetValue(AutomaticProperty);
        }

        public static void SetAutomatic(FrameworkElement element, bool value)
        {
            element.SetValue(AutomaticProperty, value);
        }

        private static void AutomaticPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;

            // Handlers are only added on true; setting false later does not remove them, and
            // setting true twice subscribes twice.
            if ((bool)e.NewValue)
            {
                element.Loaded += ElementLoaded;
                element.Unloaded += ElementUnloaded;
            }
        }

        private static void ElementUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerHelper.IsDesignMode)
                return;

            // Loaded is routed, so a child's Loaded would also arrive here; only the element's own
            // event localizes.
            if (e.OriginalSource != null && e.OriginalSource != sender)
                return;

            Localize((FrameworkElement)sender);
        }

        #endregion

        #region Instance Getter & Setter

        /// <summary>
        /// Not thread-safe; the dictionary is meant to be used from the UI thread only.
        /// </summary>
        public static XamlLocalizer GetLocalizer(FrameworkElement target)
        {
            string type = target.GetType().FullName;
            XamlLocalizer localizer;
            if (!localizers.TryGetValue(type, out localizer))
            {
                localizer = new XamlLocalizer();
                localizers.Add(type, localizer);
            }
            return localizer;
        }

        #endregion

        // Using a DependencyProperty as the backing store for Key.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.RegisterAttached("Key",
            typeof(string),
            typeof(Localization),
            new PropertyMetadata((PropertyChangedCallback)null));

        public static void SetKey(DependencyObject obj, string propertyValue)
        {
            obj.SetValue(KeyProperty, propertyValue);
        }

        public static string GetKey(DependencyObject obj)
        {
            return (string)obj.GetValue(KeyProperty);
        }

        // Using a DependencyProperty as the backing store for AutoMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutoModeProperty =
            DependencyProperty.RegisterAttached("AutoMode",
            typeof(XamlLocalizerMode?),
            typeof(Localization),
            new PropertyMetadata((PropertyChangedCallback)null));

        public static void SetAutoMode(DependencyObject obj, XamlLocalizerMode? propertyValue)
        {
            obj.SetValue(AutoModeProperty, propertyValue);
        }

        public static XamlLocalizerMode? GetAutoMode(DependencyObject obj)
        {
            return (XamlLocalizerMode?)obj.GetValue(AutoModeProperty);
        }

        // Using a DependencyProperty as the backing store for Item.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.RegisterAttached("Item",
            typeof(bool?),
            typeof(Localization),
            new PropertyMetadata((PropertyChangedCallback)null));

        // Using a DependencyProperty as the backing store for Children.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.RegisterAttached("Children",
            typeof(bool?),
            typeof(Localization),
            new PropertyMetadata((PropertyChangedCallback)null));

        public static void SetItem(DependencyObject obj, bool? propertyValue)
        {
            obj.SetValue(ItemProperty, propertyValue);
        }

        public static bool? GetItem(DependencyObject obj)
        {
            return (bool?)obj.GetValue(ItemProperty);
        }

        public static void SetChildren(DependencyObject obj, bool? propertyValue)
        {
            obj.SetValue(ChildrenProperty, propertyValue);
        }

        public static bool? GetChildren(DependencyObject obj)
        {
            return (bool?)obj.GetValue(ChildrenProperty);
        }

        /// <summary>
        /// Localizes all children using the element this behavior is attached to as root node, also sets the flow direction
        /// on the root element.
        /// </summary>
        /// <param name="target">Root node, all children below it will be localized</param>
        public static void Localize(FrameworkElement target)
        {
            // Direction comes from the current thread's UI culture, so the culture must be set
            // before the screen loads.
            FlowDirection flowDirection = LocalizationHelper.IsRightToLeft(Thread.CurrentThread.CurrentUICulture.Name) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            if (target.FlowDirection != flowDirection)
                target.FlowDirection = flowDirection;

            XamlLocalizer localizer = GetLocalizer(target);

            // Localize this node
            XamlLocalizerMode? mode = GetAutoMode(target);
            // An AutoMode on the root overrides the Item and Children flags for the root only;
            // children are always passed null.
            SetInstanceModes(target, mode == null ? (TreeLocalizerItemMode?)null : (TreeLocalizerItemMode?)mode.Value, localizer);

            // Use key to override the resource key
            string key = GetKey(target);

            // The namespace is passed only with an explicit Key, so without a Key the localizer
            // gets null for both.
            string keyNamespace = key != null ? typeof(Localization).Namespace : null;
            localizer.Localize(target, keyNamespace, key);
        }

        /// <summary>
        /// Determines instance modes for all elements in a particular object tree
        /// </summary>
        /// <param name="element">Root element</param>
        /// <param name="initialMode">Initial mode</param>
        /// <param name="localizer">Localizer to get default mode from</param>
        private static void SetInstanceModes(DependencyObject element, TreeLocalizerItemMode? initialMode, XamlLocalizer localizer)
        {
            // The type's default mode comes first, and the attached flags can then switch bits on
            // or off.
            TreeLocalizerItemMode itemMode = localizer.GetTypeMode(element.GetType(), localizer.DefaultItemMode);
            TreeLocalizerItemMode instanceMode = itemMode;

            if (initialMode != null)
            {
                instanceMode = initialMode.Value;
            }
            else
            {
                instanceMode = SetModeFlag(instanceMode, TreeLocalizerItemMode.Item, GetItem(element));
                instanceMode = SetModeFlag(instanceMode, TreeLocalizerItemMode.Children, GetChildren(element));
            }

            // Only instances that differ from their type default are stored, which keeps the map
            // small.
            if (instanceMode != itemMode)
            {
                // Entries are never removed, so elements stay in this map after their screen is
                // closed.
                localizer.ItemInstanceModes[element] = instanceMode;
            }

            foreach (var child in localizer.EnumerateChildren(element))
            {
                SetInstanceModes(child, null, localizer);
            }
        }

        private static TreeLocalizerItemMode SetModeFlag(TreeLocalizerItemMode currentMode, TreeLocalizerItemMode modeToSet, bool? set)
        {
            // null keeps the bit, true sets it and false clears it; for example, Children = false
            // on an element whose mode is Item | Children leaves Item.
            return set == null ? currentMode : set == true ? currentMode | modeToSet : currentMode & ~modeToSet;
        }
    }
}
