using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Fax.Applications;
using Fax.Diagnostics;

namespace Fax.Localization
{
    /// <summary>
    /// Provides a mechanism to create safe localization keys.
    /// </summary>
    /// <typeparam name="TItem">The type of the object to get a key for.</typeparam>
    [DebuggerDisplay("{SafeResolved}")]
    [DebuggerNonUserCode]
    public struct TreeLocalizerKey<TItem>
        where TItem : class
    {
        /// <summary>
        /// Returns a dummy key for use when you need to return one but can't provide one. It will display just "Dummy".
        /// </summary>
        public static TreeLocalizerKey<TItem> Dummy
        {
            // The key has no localizer, so it only resolves string parts. Any item part reports
            // the "Key.Dummy" error and resolves to an empty segment.
            get { return new TreeLocalizerKey<TItem>(null, "Dummy"); }
        }

        private readonly TreeLocalizer<TItem> localizer;
        private readonly string startingKey;
        private readonly List<object> list;
        /// <summary>
        /// This holds the resolved text, reset to null by every Add, so a stale value is never
        /// returned after a part is appended.
        /// </summary>
        private string cachedResult;

        /// <summary>
        /// Instantiates a new key with the given localizer and starting key.
        /// </summary>
        /// <param name="localizer">The localizer this key will be used with.</param>
        /// <param name="startingKey">The starting key to use on this localizer instance.</param>
        public TreeLocalizerKey(TreeLocalizer<TItem> localizer, string startingKey)
        {
            this.localizer = localizer;
            this.startingKey = startingKey;

            list = new List<object>();
            cachedResult = null;
        }

        /// <summary>
        /// Instantiates a copy of the given other key, but with a new localizer, etc.
        /// </summary>
        /// <param name="other">The other key to copy.</param>
        private TreeLocalizerKey(TreeLocalizerKey<TItem> other)
            : this()
        {
            localizer = other.localizer;
            startingKey = other.startingKey;
            // The list is copied because a struct copy would otherwise share the same list, and +
            // would then change the base key too.
            list = new List<object>(other.list);
            // The copied cache is cleared by the Add that follows in the + operators.
            cachedResult = other.cachedResult;
        }

        /// <summary>
        /// Adds an item to the context of this key.
        /// </summary>
        /// <param name="item">The item to add.</param>
        private void Add(TItem item)
        {
            if (item == null) throw new ArgumentNullException("item");

            Add((object)item);
        }

        /// <summary>
        /// Adds a sub-key to the key.
        /// </summary>
        /// <param name="subkey">The sub-key to add.</param>
        private void Add(string subkey)
        {
            if (subkey == null) throw new ArgumentNullException("subkey");

            Add((object)subkey);
        }

        /// <summary>
        /// Helper method used to insert a value into the list of keys.
        /// </summary>
        /// <param name="o">The item to add.</param>
        private void Add(object o)
        {
            this.cachedResult = null;
            list.Add(o);
        }

        /// <summary>
        /// Gets the resolved key for this instance.
        /// </summary>
        /// <remarks>
        /// To implicitly provide this key without relying on correct typing (such as in string.Format arguments), use the conversion operator instead.
        /// </remarks>
        public string Resolved
        {
            get
            {
                // The provider's error handling applies here. SafeResolved uses Suppress so the
                // debugger display never throws or logs.
                var provider = ApplicationServices.Get<ILocalizationProvider>();
                return Resolve(provider.ErrorHandling);
            }
        }

        /// <summary>
        /// Gets the resolved key for this instance ignoring any errors.
        /// </summary>
        private string SafeResolved
        {
            get { return Resolve(LocalizationErrorHandling.Suppress); }
        }

        /// <summary>
        /// Resolves the full localization key for this instance.
        /// </summary>
        /// <param name="errorHandling">The error handling technique to use.</param>
        public string Resolve(LocalizationErrorHandling errorHandling)
        {
            if (cachedResult == null)
            {
                // The capacity is a guess of about 20 characters per part. startingKey must not be
                // null.
                StringBuilder builder = new StringBuilder(startingKey, startingKey.Length + 20 * list.Count);
                foreach (object item in list)
                {
                    string resolved = ResolveItem(item, errorHandling);

                    // Empty segments are skipped together with their separator. The length check
                    // keeps an empty starting key from producing a leading dot.
                    if (!string.IsNullOrEmpty(resolved))
                    {
                        if (builder.Length > 0)
                            builder.Append('.');

                        builder.Append(resolved);
                    }
                }

                this.cachedResult = builder.ToString();
            }

            return cachedResult;
        }

        /// <summary>
        /// Resolves the name of an individual item.
        /// </summary>
        /// <param name="item">The item to resolve.</param>
        /// <param name="errorHandling">The error handling technique to use.</param>
        private string ResolveItem(object item, LocalizationErrorHandling errorHandling)
        {
            if (item is string)
            {
                return item as string;
            }
            else
            {
                if (localizer == null)
                {
                    if (errorHandling == LocalizationErrorHandling.Throw)
                        throw new LocalizationException("Key.Dummy cannot be resolved.");
                    else if (errorHandling == LocalizationErrorHandling.Log)
                        ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Normal, "Key.Dummy cannot be resolved.");

                    return "";
                }

                // When an item has no name it gets a type-based fallback, so an unnamed Label
                // resolves as "UnnamedLabel".
                string result = localizer.GetName(item as TItem);

                if (result == null)
                {
                    if (errorHandling == LocalizationErrorHandling.Throw)
                    {
                        // SafeResolved resolves with Suppress, so building this message cannot
                        // re-enter the throw or log path.
                        string message = string.Format("An unnamed '{0}' was found: {1}", item.GetType().Name, this.SafeResolved);
                        throw new LocalizationException(message);
                    }
                    else if (errorHandling == LocalizationErrorHandling.Log)
                    {
                        string message = string.Format("An unnamed '{0}' was found: {1}", item.GetType().Name, this.SafeResolved);
                        ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Normal, message);
                    }

                    result = "Unnamed" + item.GetType().Name;
                }

                return result;
            }
        }

        /// <summary>
        /// Adds a key to an existing key to create a new key. The base key is untouched. Note that the key is always returned, even if it is empty.
        /// </summary>
        /// <param name="a">The base key.</param>
        /// <param name="b">The sub-key to add.</param>
        public static TreeLocalizerKey<TItem> operator +(TreeLocalizerKey<TItem> a, string b)
        {
            // Both operators work on a copy, so the base key is left unchanged.
            TreeLocalizerKey<TItem> result = new TreeLocalizerKey<TItem>(a);
            result.Add(b);
            return result;
        }

        /// <summary>
        /// Adds an object to an existing key to create a new key. The base key is untouched. Note that the key is always returned, even if it is empty.
        /// </summary>
        /// <param name="a">The base key.</param>
        /// <param name="b">The object to add.</param>
        public static TreeLocalizerKey<TItem> operator +(TreeLocalizerKey<TItem> a, TItem b)
        {
            TreeLocalizerKey<TItem> result = new TreeLocalizerKey<TItem>(a);
            result.Add(b);
            return result;
        }
    }
}
