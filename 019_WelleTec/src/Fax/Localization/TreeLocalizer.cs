using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using Fax.Applications;
using Fax.Diagnostics;

namespace Fax.Localization
{
    /// <summary>
    /// Provides a skeleton based framework for visiting each member of a tree structure
    /// and localizing some or all of its contents.
    /// </summary>
    /// <remarks>
    /// Provides a default skeleton iteration algorithm to save client code from having to
    /// reimplement such details and to ensure a consistent pattern of access.
    /// <para>
    /// See class docs for rules on implementing new members.
    /// </para>
    /// </remarks>
    /// <typeparam name="TItem"></typeparam>
    public abstract class TreeLocalizer<TItem> where TItem : class
    {
        /// <summary>
        /// Lazy, so the provider and the log are fetched from ApplicationServices on first use
        /// rather than at construction.
        /// </summary>
        readonly Lazy<ILocalizationProvider> lazyProvider;
        readonly Lazy<Log> lazyLog;
        /// <summary>
        /// Matched by exact type, then by walking base classes. Interfaces are never consulted.
        /// </summary>
        readonly Dictionary<Type, TreeLocalizerItemMode> itemTypeModes;
        /// <summary>
        /// Keyed by TItem equality, so items that override Equals or GetHashCode share modes with
        /// equal items.
        /// </summary>
        readonly Dictionary<TItem, TreeLocalizerItemMode> itemInstanceModes;
        /// <summary>
        /// Survives across Localize calls until Clear is called. uniqueKeys, by contrast, is
        /// recreated on every run.
        /// </summary>
        readonly Dictionary<string, string> referenceValues;
        /// <summary>
        /// Used only to indent diagnostic log lines.
        /// </summary>
        int depth;
        HashSet<string> uniqueKeys;

        /// <summary>
        /// Gets the root node of the current localization, or null if not
        /// currently in progress.
        /// </summary>
        public TItem Root { get; private set; }

        /// <summary>
        /// Gets the string pool used for localization resolution.
        /// </summary>
        protected string Pool { get; private set; }

        /// <summary>
        /// Gets the culture used for localization resolution.
        /// </summary>
        protected CultureInfo Culture { get; private set; }

        /// <summary>
        /// Gets or sets the default item mode for all items.
        /// </summary>
        public TreeLocalizerItemMode DefaultItemMode { get; set; }

        /// <summary>
        /// Gets the ILocalizationProvider used to resolved localized text.
        /// </summary>
        public ILocalizationProvider Provider
        {
            get { return lazyProvider.Value;  }
        }

        /// <summary>
        /// Gets the name of the specified item.
        /// </summary>
        /// <param name="item">The item whose name is desired.</param>
        /// <returns>The item's name.</returns>
        public abstract string GetName( TItem item );

        /// <summary>
        /// Enumerates the children of the specified item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public abstract IEnumerable<TItem> EnumerateChildren(TItem item);

        /// <summary>
        /// Localizes the specified item, by default.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="key"></param>
        protected abstract void LocalizeItem( TItem item, TreeLocalizerKey<TItem> key );

        /// <summary>
        /// Localizes the contents of the specified item, if any.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="key"></param>
        protected abstract void LocalizeContents( TItem item, TreeLocalizerKey<TItem> key );

        /// <summary>
        /// Called only when Localize receives no pool and key. By then Root is set and
        /// OnLocalizeBegin has run.
        /// </summary>
        protected abstract void GetRootInfo( TItem root, out string pool, out string key );

        /// <summary>
        /// Localizes the entire tree using the provided starting node, pool, starting key,
        /// and culture.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Resolution begins from the specified node, whose culture and tree mode
        /// settings determine final results.
        /// </para>
        /// <para>
        /// If the startingPool and startingKey parameters are null, then the
        /// GetRootInfo method is invoked on the implementation class to obtain these
        /// values. Otherwise, the specified values are used directly. Specifying
        /// one without the other is an error.
        /// </para>
        /// </remarks>
        /// <param name="root">The root node to begin resolution.</param>
        /// <param name="startingPool">The string pool, or null to use GetRootInfo to obtain it.</param>
        /// <param name="startingKey">The starting key, or null to use GetRootInfo to obtain it.</param>
        /// <param name="culture">The culture to use.</param>
        public void Localize(TItem root, string startingPool = null, string startingKey = null, CultureInfo culture = null)
        {
            // Rejects exactly one of the two being null. Both null means GetRootInfo supplies
            // them.
            if ( (startingPool != null && startingKey == null) || (startingPool == null && startingKey != null) )
                throw new ArgumentException("Parameters 'startingPool' and 'startingKey' must either both be null or both be non-null.");

            Root = root;
            // Falls back to the calling thread's UI culture, not CurrentCulture.
            Culture = culture ?? Thread.CurrentThread.CurrentUICulture;
            // Runs after Root and Culture are set but before GetRootInfo and before Pool is
            // assigned. Pool therefore still holds the previous run's value, or null on the first
            // run.
            OnLocalizeBegin();

            // Checking only the pool is enough, because the guard above makes both parameters null
            // together.
            if ( startingPool == null )
                GetRootInfo(Root, out startingPool, out startingKey);

            Pool = startingPool;
            // Root is dereferenced here, so a null root throws NullReferenceException.
            lazyLog.Value.Info( LogLevel.Normal, "TreeLocalizer Root={0}, Pool={1}, Key={2}, Culture={3}", Root.GetType().Name, Pool, startingKey, Culture );

            // Duplicate detection is per run, while reference values carry over from earlier runs.
            uniqueKeys = new HashSet<string>();
            depth = 0;
            LocalizeTree(Root, new TreeLocalizerKey<TItem>(this, startingKey));
        }

        /// <summary>
        /// Clears the Reference Values dictionary. The dictionary
        /// maps localization keys to the first value encountered which
        /// had such a key. 
        /// </summary>
        public void Clear()
        {
            referenceValues.Clear();
        }

        /// <summary>
        /// Gets the TreeLocalizerTypeMode for the given type, or searches
        /// base types if either Type or its base classes do not have TreeLocalizerTypeModes.
        /// The default value is returned if none of the types have TreeLocalizerTypeModes.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="defaultMode"></param>
        /// <returns></returns>
        public TreeLocalizerItemMode GetTypeMode(Type type, TreeLocalizerItemMode defaultMode)
        {
            // Walks from the given type up to object, and the first type with an entry wins. A
            // mode set on a base class applies to every derived class that has no entry of its
            // own.
            do
            {
                TreeLocalizerItemMode mode;
                if (itemTypeModes.TryGetValue(type, out mode))
                    return mode;
                type = type.BaseType;
            } while (type != null);

            return defaultMode;
        }

        /// <summary>
        /// Gets a reference to the Item Instance-Specific Treelocalizer Modes.
        /// </summary>
        public IDictionary<TItem, TreeLocalizerItemMode> ItemInstanceModes
        {
            get { return itemInstanceModes; }
        }

        /// <summary>
        /// Gets a reference to the Item Type-Specific Treelocalizer Modes.
        /// </summary>
        public IDictionary<Type, TreeLocalizerItemMode> ItemTypeModes
        {
            get { return itemTypeModes; }
        }

        /// <summary>
        /// Gets the mode for the specified item, taking instance-specific and
        /// type-specific settings into account in that order. If no instance-
        /// or type-specific settings are found, then the DefaultItemMode is
        /// returned.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual TreeLocalizerItemMode GetItemMode(TItem item)
        {
            // The type lookup runs first, and an instance entry, if present, overrides it.
            var mode = GetTypeMode( item.GetType(), DefaultItemMode );

            TreeLocalizerItemMode itemMode;
            if ( itemInstanceModes.TryGetValue(item, out itemMode) )
                mode = itemMode;
            return mode;
        }

        /// <summary>
        /// Performs localization of all localizable aspects of the subtree.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="startingKey"></param>
        protected void LocalizeTree(TItem item, TreeLocalizerKey<TItem> startingKey)
        {
            TreeLocalizerItemMode mode = GetItemMode(item);

            lazyLog.Value.Info(LogLevel.Diagnostic, "TreeLocalizer {0}item={1}, mode=[{2}]", new string('.', depth), item.GetType().Name, mode);
            // Flags are tested independently, in the order item, contents, children. A mode with
            // none of them skips the whole subtree.
            if ((mode & TreeLocalizerItemMode.Item) != 0)
                LocalizeItem( item, startingKey + item );
            if ((mode & TreeLocalizerItemMode.Contents) != 0)
                LocalizeContents(item, startingKey + item);
            if ((mode & TreeLocalizerItemMode.Children) != 0)
            {
                // depth only affects log indentation. If a child throws, it stays raised until the
                // next Localize resets it.
                depth += 1;
                LocalizeChildren(item, startingKey);
                depth -= 1;
            }
        }

        /// <summary>
        /// Localizes all children of the specified item using the provided sub key.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="subKey"></param>
        protected virtual void LocalizeChildren(TItem item, TreeLocalizerKey<TItem> subKey) 
        {
            // Null children are skipped here, since LocalizeTree would throw on them.
            foreach ( var child in EnumerateChildren( item ).Where(child => child != null) )
                LocalizeTree(child, subKey);
        }

        /// <summary>
        /// Called when the localizer first starts, just prior to localizing
        /// matching string references.
        /// </summary>
        protected virtual void OnLocalizeBegin()
        {            
        }

        protected virtual string LocalizeText(TreeLocalizerKey<TItem> key, string currentValue)
        {
            // Null or empty text is returned as is: no key resolution, no duplicate check, and no
            // reference value recorded.
            if ( String.IsNullOrEmpty( currentValue ) )
                return currentValue;

            try
            {
                // Resolving with Throw surfaces the error. The message below then resolves again
                // with Suppress so it can still show a key.
                key.Resolve(LocalizationErrorHandling.Throw);
            }
            catch (Exception ex)
            {
                var msg = new LocalizedString( GetType(), "Key.Error", "{0} Details: root='{1}', key='{2}', value='{3}'.", ex.Message, Root.GetType().Name, key.Resolve(LocalizationErrorHandling.Suppress), currentValue );
                if ( lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Throw )
                    throw new LocalizationException( (string)msg );
                // With any ErrorHandling other than Throw or Suppress, the error is ignored
                // silently and processing continues with whatever Resolved holds.
                if ( lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Suppress )
                    lazyLog.Value.Warning( LogLevel.Normal, msg );
            }

            string resolvedKey = key.Resolved;
            string referenceValue;

            // This dictionary perpetuates the first seen value to avoid different strings with the same key
            // in a file.
            if (!referenceValues.TryGetValue(resolvedKey, out referenceValue))
            {
                // The first value seen for a key is kept. If a key is first seen with "OK" and
                // later with "Okay", the later lookup still passes "OK" as reference.
                referenceValues[resolvedKey] = currentValue;
                referenceValue = currentValue;
            }

            // A duplicate within one run is reported, not skipped. Unless ErrorHandling is Throw,
            // the lookup below still happens.
            if ( uniqueKeys.Contains( resolvedKey ) )
            {
                var msg = new LocalizedString(GetType(), "Key.Duplicate", "A duplicate localization key was generated: root='{0}', key='{1}', value='{2}', previous value='{3}'.", Root.GetType().Name, resolvedKey, currentValue, referenceValue );
                if (lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Throw)
                    throw new LocalizationException((string)msg);
                if (lazyProvider.Value.ErrorHandling == LocalizationErrorHandling.Suppress)
                    lazyLog.Value.Warning(LogLevel.Normal, msg);
            }
            else
                uniqueKeys.Add(resolvedKey);

            // The provider receives the stored reference value, not the current one.
            string localizedText = Provider.Localize(Pool, resolvedKey, Culture, referenceValue );
            lazyLog.Value.Info(LogLevel.Verbose, "TreeLocalizer Lookup: Pool={0} key={1} Culture={2} ReferenceValue=\"{3}\" Result=\"{4}\"", Pool, resolvedKey, Culture, referenceValue, localizedText);

            return localizedText;
        }

        protected TreeLocalizer()
            : this(null)
        {
        }

        protected TreeLocalizer(ILocalizationProvider provider)
        {
            lazyLog = new Lazy<Log>(() => ApplicationServices.Get<Logger>().Localization);
            itemTypeModes = new Dictionary<Type, TreeLocalizerItemMode>();
            itemInstanceModes = new Dictionary<TItem, TreeLocalizerItemMode>();
            referenceValues = new Dictionary<string, string>();
            
            // A null provider is resolved from ApplicationServices on first access, so that
            // service only needs to be registered by then.
            lazyProvider = new Lazy<ILocalizationProvider>(() => provider ?? ApplicationServices.Get<ILocalizationProvider>());
            // Items with neither a type mode nor an instance mode use this default.
            DefaultItemMode = TreeLocalizerItemMode.All;
        }
    }
}
