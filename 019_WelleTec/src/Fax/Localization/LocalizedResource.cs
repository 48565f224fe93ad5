using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Fax.Localization
{
    /// <summary>
    /// Implements a generic class for localized resources.
    /// </summary>
    public abstract class LocalizedResource
    {
        static LocalizedResource()
        {
            // Every resource created without its own provider falls back to this, so text is
            // returned unlocalized until DefaultProvider is replaced.
            DefaultProvider = new NullLocalizationProvider();
        }

        /// <summary>
        /// Gets or sets the default provider.
        /// </summary>
        public static ILocalizationProvider DefaultProvider { get; set; }
    }

    /// <summary>
    /// Implements a generic class for localized resources.
    /// </summary>
    public abstract class LocalizedResource<T> : LocalizedResource
    {
        private readonly string pool;
        private readonly string key;
        private readonly T referenceValue;
        private readonly ILocalizationProvider provider;

        /// <summary>
        /// Gets the value of the resource for a specified culture.
        /// </summary>
        public abstract T Get(CultureInfo culture, bool? enableFeedback = null);

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedResource&lt;T&gt;"/> class.
        /// </summary>
        protected LocalizedResource(Type context, string partialKey, T referenceValue, ILocalizationProvider provider = null)
        {
            // The pool is the namespace of the context type; the key carries the type name and any
            // enclosing types.
            pool = context.Namespace;
            key = ConstructKey(context, partialKey);
            this.referenceValue = referenceValue;
            this.provider = provider;
        }

        /// <summary>
        /// Gets the pool.
        /// </summary>
        public string Pool
        {
            get { return pool; }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// Gets the reference value.
        /// </summary>
        /// <value>The reference value.</value>
        public T ReferenceValue
        {
            get { return this.referenceValue; }
        }

        /// <summary>
        /// The provider is the item that is responsible for localizing the resource.
        /// </summary>
        public ILocalizationProvider Provider
        {
            // The provider is read on each call, so later changes to DefaultProvider affect
            // existing resources that were given no provider.
            get { return provider ?? DefaultProvider; }
        }

        /// <summary>
        /// Gets the value of the resource for the current culture.
        /// </summary>
        public T Get(bool? enableFeedback = null)
        {
            return Get(Thread.CurrentThread.CurrentUICulture, enableFeedback);
        }

        /// <summary>
        /// Performs an implicit conversion from the <see cref="LocalizedResource&lt;T&gt;"/>.
        /// </summary>
        public static implicit operator T(LocalizedResource<T> operand)
        {
            // A null operand throws.
            return operand.Get();
        }

        /// <summary>
        /// Constructs a key using a context and a key value.
        /// </summary>
        public static string ConstructKey(Type context, string partialKey)
        {
            // Example: a nested type Outer.Inner with partial key "Title" gives
            // "Outer+Inner.Title".
            var builder = new StringBuilder();
            AddDeclaringType(builder, context);
            builder.Append('.');
            builder.Append(partialKey);
            return builder.ToString();
        }

        /// <summary>
        /// This method helps with nested classes, since they don't get
        /// resolved fully. These need to be split in a composed form
        /// using a plus sign.
        /// </summary>
        private static void AddDeclaringType(StringBuilder builder, Type context)
        {
            // Enclosing types are written first, so the outermost name leads.
            if(context.DeclaringType != null)
            {
                AddDeclaringType(builder, context.DeclaringType);
            }

            // The builder is only empty before the outermost name, so '+' appears only between
            // type names.
            if( builder.Length > 0)
            {
                builder.Append('+');
            }

            builder.Append(context.Name);
        }
    }
}
