/*
 * Walks a tree of items and localizes each item's text through a localization provider, under keys
 * built while descending. Localize sets the root, culture and pool, resets the duplicate-key set
 * and starts LocalizeTree. LocalizeTree uses a per-instance or per-type mode to decide whether to
 * localize the item, its contents and its children. Subclasses supply the root's pool and key, the
 * children and the per-item work, calling LocalizeText for each string. The first text seen for
 * each key is kept as its reference value across runs until Clear is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Fax.Diagnostics;

namespace Fax.Localization
{
    public abstract class TreeLocalizer<TItem>
        where TItem : class
    {
        /// <summary>
        /// The log and the provider are resolved on first use, so a localizer can be constructed
        /// before those services are available. The false argument makes these Lazy instances not
        /// thread-safe.
        /// </summary>
        private readonly Lazy<Log> lazyLog = new Lazy<Log>(() => Applications.ApplicationServices.Get<Logger>().Localization, false);
        private readonly Lazy<ILocalizationProvider> lazyProvider;

        private readonly Dictionary<Type, TreeLocalizerItemMode> itemTypeModes = new Dictionary<Type, TreeLocalizerItemMode>();
        /// <summary>
        /// An instance entry replaces the type mode for that item; items are matched by TItem's
        /// equality.
        /// </summary>
        private readonly Dictionary<TItem, TreeLocalizerItemMode> itemInstanceModes = new Dictionary<TItem, TreeLocalizerItemMode>();

        /// <summary>
        /// This maps each resolved key to the first text seen for it and survives between Localize
        /// calls.
        /// </summary>
        private readonly Dictionary<string, string> referenceValues = new Dictionary<string, string>();

        protected TreeLocalizer()
            : this(null)
        {
        }

        protected TreeLocalizer(ILocalizationProvider provider)
        {
            lazyProvider =
                new Lazy<ILocalizationProvider>(
                    () => provider ?? Applications.ApplicationServices.Get<ILocalizationProvider>(), false);

            DefaultItemMode = TreeLocalizerItemMode.All;
        }

        /// <summary>
        /// Clears all reference values.
        /// </summary>
        public void Clear()
        {
            referenceValues.Clear();
        }

        public void Localize(TItem root, string startingPool = null, string startingKey = null, CultureInfo culture = null)
        {
            // The pool and key go together: either the caller gives both, or both come from
            // GetRootInfo.
            if ((startingPool != null && startingKey == null) ||
                (startingPool == null && startingKey != null))
            {
                throw new ArgumentException("Parameters 'startingPool' and 'startingKey' must either both be null or both be non-null.");
            }

            Root = root;
            // Root, Culture, Pool, uniqueKeys and depth are overwritten on each call and read
            // throughout the recursion.
            Culture = culture ?? Thread.CurrentThread.CurrentUICulture;

            // OnLocalizeBegin runs after Root and Culture are set but before Pool, so an override
            // sees the previous run's Pool.
            OnLocalizeBegin();

            if (startingPool == null)
            {
                GetRootInfo(Root, out startingPool, out startingKey);
            }

            Pool = startingPool;

            lazyLog.Value.Info(LogLevel.Verbose, "TreeLocalizer Root={0}, Pool={1}, Key={2}, Culture={3}",
                Root.GetType().Name, Pool, startingKey, Culture);

            // A fresh set per run means duplicates are detected only within one Localize call,
            // while reference values persist.
            uniqueKeys = new HashSet<string>();
            depth = 0;
            LocalizeTree(Root, new TreeLocalizerKey<TItem>(this, startingKey));
        }

        protected virtual void OnLocalizeBegin()
        {
        }

        protected abstract void GetRootInfo(TItem root, out string pool, out string key);

        private int depth;
        private HashSet<string> uniqueKeys;

        protected void LocalizeTree(TItem item, TreeLocalizerKey<TItem> startingKey)
        {
            var mode = GetItemMode(item);

            // depth only indents this log line; for example, depth 2 prints ".." before "item=".
            lazyLog.Value.Info(LogLevel.Diagnostic, "TreeLocalizer {0}item={1}, mode=[{2}]", new string('.', depth),
                item.GetType().Name, mode);

            if ((mode & TreeLocalizerItemMode.Item) != 0)
            {
                // The item and its contents are keyed with startingKey + item, while children are
                // passed startingKey itself, not startingKey + item.
                LocalizeItem(item, startingKey + item);
            }

            if ((mode & TreeLocalizerItemMode.Contents) != 0)
            {
                LocalizeContents(item, startingKey + item);
            }

            if ((mode & TreeLocalizerItemMode.Children) != 0)
            {
                // Incrementing depth around the children serves only the log indentation.
                ++depth;
                LocalizeChildren(item, startingKey);
                --depth;
            }
        }

        protected virtual void LocalizeChildren(TItem item, TreeLocalizerKey<TItem> subKey)
        {
            // Null children are skipped, so EnumerateChildren may yield nulls.
            foreach (var child in EnumerateChildren(item).Where((child => child != null)))
            {
                LocalizeTree(child, subKey);
            }
        }

        public abstract string GetName(TItem item);

        public abstract IEnumerable<TItem> EnumerateChildren(TItem item);

        public virtual TreeLocalizerItemMode GetItemMode(TItem item)
        {
            // The type mode is found by walking base types, and an instance entry then replaces it
            // entirely rather than combining flags.
            var mode = GetTypeMode(item.GetType(), DefaultItemMode);

            TreeLocalizerItemMode instanceMode;
            if (itemInstanceModes.TryGetValue(item, out instanceMode))
            {
                mode = instanceMode;
            }

            return mode;
        }

        /// <summary>
        /// Walks up BaseType, so a mode registered for a base class applies to every derived type
        /// that has no entry of its own. For example, with only B registered, an item of type D : B
        /// gets B's mode. If nothing matches up to object, defaultMode is returned.
        /// </summary>
        public TreeLocalizerItemMode GetTypeMode(Type type, TreeLocalizerItemMode defaultMode)
        {
            do
            {
                TreeLocalizerItemMode mode;
                if (itemTypeModes.TryGetValue(type, out mode))
                    return mode;

                type = type.BaseType;
            }
            while (type != null);

            return defaultMode;
        }

        public IDictionary<TItem, TreeLocalizerItemMode> ItemInstanceModes
        {
            get { return itemInstanceModes; }
        }

        public IDictionary<Type, TreeLocalizerItemMode> ItemTypeModes
        {
            get { return itemTypeModes; }
        }

        public TreeLocalizerItemMode DefaultItemMode { get; set; }

        public TItem Root { get; private set; }

        protected string Pool { get; private set; }

        protected CultureInfo Culture { get; private set; }

        public ILocalizationProvider Provider
        {
            get { return lazyProvider.Value; }
        }

        protected virtual string LocalizeText(TreeLocalizerKey<TItem> key, string currentValue)
        {
            // Null or empty text is returned unchanged, without key resolution, reference-value
            // recording or a duplicate check.
            if (string.IsNullOrEmpty(currentValue))
            {
                return currentValue;
            }

            LocalizedString errorMessage;

            try
            {
                // A Resolve failure is handled by the provider's ErrorHandling: Yes throws, Warn
                // logs a warning, and any other value continues silently. The error text is built
                // with Resolve(LocalizationErrorHandling.No).
                key.Resolve();
            }
            catch (Exception e)
            {
                errorMessage = new LocalizedString(GetType(), "Key.Error",
                    "{0} Details: root='{1}', key='{2}', value='{3}'.",
                    e.Message, Root.GetType().Name, key.Resolve(LocalizationErrorHandling.No), currentValue);

                if (lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Yes)
                {
                    throw new LocalizationException(errorMessage);
                }

                if (lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Warn)
                {
                    lazyLog.Value.Warning(LogLevel.Normal, errorMessage);
                }
            }

            // This is also reached after a failed Resolve when ErrorHandling is not Yes, so
            // resolvedKey is whatever Resolved holds at that point.
            var resolvedKey = key.Resolved;

            string referenceValue;
            // The first currentValue stored under a key becomes its reference value; later,
            // different texts under the same key are still looked up with that first value.
            if (!referenceValues.TryGetValue(resolvedKey, out referenceValue))
            {
                referenceValues[resolvedKey] = currentValue;
                referenceValue = currentValue;
            }

            // A key seen twice in one run is reported according to ErrorHandling, but unless that
            // throws, the lookup below still proceeds.
            if (uniqueKeys.Contains(resolvedKey))
            {
                errorMessage = new LocalizedString(GetType(), "Key.Duplicate",
                    "A duplicate localization key was generated: root='{0}', key='{1}', value='{2}', previous value='{3}'.",
                    Root.GetType().Name,
                    resolvedKey,
                    currentValue,
                    referenceValue);

                if (lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Yes)
                {
                    throw new LocalizationException(errorMessage);
                }
                
                if (lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Warn)
                {
                    lazyLog.Value.Warning(LogLevel.Normal, errorMessage);
                }
            }
            else
            {
                uniqueKeys.Add(resolvedKey);
            }

            // The provider receives the stored reference value, which can differ from currentValue
            // when the key was seen before.
            var result = this.Provider.Localize(Pool, resolvedKey, Culture, referenceValue);
        
            lazyLog.Value.Info(LogLevel.Verbose,
                "TreeLocalizer Lookup: Pool={0} key={1} Culture={2} ReferenceValue=\"{3}\" Result=\"{4}\"", Pool, resolvedKey, this.Culture, referenceValue, result);

            return result;
        }

        protected abstract void LocalizeItem(TItem item, TreeLocalizerKey<TItem> key);

        protected abstract void LocalizeContents(TItem item, TreeLocalizerKey<TItem> key);
    }
}
