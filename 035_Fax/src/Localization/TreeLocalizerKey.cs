/*
 * Builds a dot-separated localization key from a starting key plus an ordered list of segments. A
 * segment is either a literal string or a tree item, and an item's name is asked of the localizer
 * only when the key is resolved. Keys are extended with +, which copies the segment list, so a
 * parent key can be extended along several branches without changing it. The resolved string is
 * cached until a segment is added. The error handling mode decides whether an unnamed item throws,
 * is logged, or is silently given a placeholder name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Fax.Applications;
using Fax.Diagnostics;

namespace Fax.Localization
{
    /// <summary>
    /// The debugger display uses swallow mode, so inspecting a key does not throw on unnamed items.
    /// </summary>
    [DebuggerDisplay("{SafeResolved}")]
    [DebuggerNonUserCode]
    public struct TreeLocalizerKey<TItem> where TItem : class
    {
        private readonly TreeLocalizer<TItem> localizer;
        private readonly string startingKey;
        private readonly List<object> list;
        /// <summary>
        /// The cache lives in the struct value itself. A copy taken before resolution does not see
        /// a result cached later, and Add clears it.
        /// </summary>
        private string cachedResult;

        public TreeLocalizerKey(TreeLocalizer<TItem> localizer, string startingKey)
        {
            this.localizer = localizer;
            this.startingKey = startingKey;
            list = new List<object>();
            cachedResult = null;
        }

        private TreeLocalizerKey(TreeLocalizerKey<TItem> other)
        {
            localizer = other.localizer;
            startingKey = other.startingKey;
            // A fresh list keeps the new key's Add from changing the original. The copied cache
            // stays valid because both keys hold the same segments until Add clears it.
            list = new List<object>(other.list);
            cachedResult = other.cachedResult;
        }

        private void Add(TItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Add((object)item);
        }

        private void Add(string subkey)
        {
            if (subkey == null)
            {
                throw new ArgumentNullException("subkey");
            }
            Add((object)subkey);
        }

        private void Add(object o)
        {
            cachedResult = null;
            list.Add(o);
        }

        public string Resolved
        {
            get { return Resolve(ApplicationServices.Get<ILocalizationProvider>().ErrorHandling); }
        }

        private string SafeResolved
        {
            get { return Resolve(LocalizationErrorHandling.SwallowExceptions); }
        }

        /// <summary>
        /// Example: starting key "Home", an item whose ID is "Label1", then "Text" gives
        /// "Home.Label1.Text". Empty names are skipped with no dot. A dot is added only after text
        /// already written, so an empty starting key gives no leading dot. Once cached, the string
        /// is returned whatever errorHandling later calls pass.
        /// </summary>
        public string Resolve(LocalizationErrorHandling errorHandling)
        {
            if (cachedResult == null)
            {
                var sb = new StringBuilder(startingKey, startingKey.Length + 20 * list.Count);
                foreach (object item in list)
                {
                    string name = ResolveItem(item, errorHandling);
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    if (sb.Length > 0)
                    {
                        sb.Append('.');
                    }
                    sb.Append(name);
                }
                cachedResult = sb.ToString();
            }
            return cachedResult;
        }

        private string ResolveItem(object item, LocalizationErrorHandling errorHandling)
        {
            if (item is string)
            {
                return item as string;
            }

            // With no localizer, as in Dummy, item segments cannot be named. After the mode's
            // throw or log, they resolve to "" and drop out of the result.
            if (localizer == null)
            {
                if (errorHandling == LocalizationErrorHandling.ThrowExceptions)
                {
                    throw new LocalizationException("Key.Dummy cannot be resolved.");
                }
                if (errorHandling == LocalizationErrorHandling.LogExceptions)
                {
                    ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Normal, "Key.Dummy cannot be resolved.");
                }
                return "";
            }

            string name = localizer.GetName(item as TItem);
            if (name == null)
            {
                if (errorHandling == LocalizationErrorHandling.ThrowExceptions)
                {
                    // SafeResolved re-resolves in swallow mode, where this item becomes the
                    // "Unnamed" name without reaching this branch again, so building the message
                    // does not recurse.
                    string message = string.Format("An unnamed '{0}' was found: {1}",
                        item.GetType().Name, SafeResolved);
                    throw new LocalizationException(message);
                }
                if (errorHandling == LocalizationErrorHandling.LogExceptions)
                {
                    string message = string.Format("An unnamed '{0}' was found: {1}",
                        item.GetType().Name, SafeResolved);
                    ApplicationServices.Get<Logger>().Localization.Warning(LogLevel.Normal, message);
                }
                // For example, a Label without an ID becomes "UnnamedLabel".
                name = "Unnamed" + item.GetType().Name;
            }
            return name;
        }

        public static TreeLocalizerKey<TItem> operator +(TreeLocalizerKey<TItem> a, string b)
        {
            var c = new TreeLocalizerKey<TItem>(a);
            c.Add(b);
            return c;
        }

        public static TreeLocalizerKey<TItem> operator +(TreeLocalizerKey<TItem> a, TItem b)
        {
            var c = new TreeLocalizerKey<TItem>(a);
            c.Add(b);
            return c;
        }

        public static TreeLocalizerKey<TItem> Dummy
        {
            // A key with no localizer. Its string segments resolve normally and its item segments
            // vanish.
            get { return new TreeLocalizerKey<TItem>(null, "Dummy"); }
        }
    }
}
