using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;

namespace Fax.Localization
{
	/// <summary>
	/// Represents a string that is acted upon by update mechanisms so as it can be changed dynamically between two or more cultures.
	/// </summary>
	/// <remarks>You need to specify a culture to receive the value. As this class is immutable, consider using an attached property or anything else that enables data binding.</remarks>
	public abstract class LocalizedResource<T> : LocalizedResource
	{
		private readonly string pool;
		private readonly string key;

		private readonly T referenceValue;

		private readonly ILocalizationProvider provider;

		/// <summary>
		/// Gets the value of the localized resource based on the specified culture.
		/// </summary>
		/// <param name="culture">The culture to search against.</param>
		/// <returns>The localized string.</returns>
		public abstract T Get(CultureInfo culture, bool? enableFeedback = null);

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedResource&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="context">The context in which the localized resource is contained. Typically this is the <c>Type</c> of the class, but can also accept other types as well.</param>
		/// <param name="partialKey">The key that differentiates this string from others in the same context.</param>
		/// <param name="provider">The provider to which this localized resource is to abide by.</param>
		/// <param name="referenceValue">The value to return on all failures.</param>
		protected LocalizedResource(Type context, string partialKey, T referenceValue, ILocalizationProvider provider = null)
		{
			// The namespace of the context type becomes the pool, and the nested type path plus
			// the partial key becomes the key.
			pool = context.Namespace;
			key = ConstructKey(context, partialKey);

			this.referenceValue = referenceValue;

			// Left null when not given so that Provider reads DefaultProvider at each call and
			// follows later changes to it.
			this.provider = provider;
		}


		/// <summary>
		/// Gets a value indicating what data pool to search in for the localized string.
		/// </summary>
		/// <value>The pool name.</value>
		public string Pool
		{
			get { return pool; }
		}

		/// <summary>
		/// Gets the key, unique within the pool, indicating the particular entry to retrieve.
		/// </summary>
		/// <value>The key for the entry.</value>
		public string Key
		{
			get { return key; }
		}

		/// <summary>
		/// Gets the value to return when no data can be found.
		/// </summary>
		/// <value>The reference value.</value>
		/// <remarks>It is assumed that this value is in the <b>reference language</b>, which is typically close to the <c>en-US</c> language.</remarks>
		public T ReferenceValue
		{
			get { return referenceValue; }
		}

		/// <summary>
		/// Gets the provider explicitly attached to the localized resource.
		/// </summary>
		/// <value>The provider.</value>
		public ILocalizationProvider Provider
		{
			// The explicit provider wins; otherwise the current static default is used.
			get { return provider ?? DefaultProvider; }
		}



		/// <summary>
		/// Gets the localized string according to the current UI culture.
		/// </summary>
		/// <param name="enableFeedback">Whether to turn on feedback mode for 'referenceValue'.  If null, the provider's setting is respected.</param>
		/// <returns>The localized string.</returns>
		public T Get(bool? enableFeedback = null)
		{
			// Uses the UI culture, not the formatting culture, of the calling thread.
			return Get(Thread.CurrentThread.CurrentUICulture, enableFeedback);
		}

		/// <summary>
		/// Converts a localized resource into its raw type.
		/// </summary>
		/// <param name="operand">The localized resource.</param>
		/// <returns>The raw type.</returns>
		public static implicit operator T(LocalizedResource<T> operand)
		{
			// Throws NullReferenceException when the operand is null.
			return operand.Get();
		}


		/// <summary>
		/// Constructs a standard key for a localized string within the specified context.
		/// </summary>
		/// <param name="context">The context, typically defined by the class in which it will be used as a static member.</param>
		/// <param name="partialKey">The short key (e.g., not 'TypeName.PropertyLabel' but just 'PropertyLabel').</param>
		/// <returns>The full key (e.g., 'TypeName.PropertyLabel').</returns>
		public static string ConstructKey(Type context, string partialKey)
		{
			// Get the declaring types.
			var source = new StringBuilder();
			// For a nested type Inner inside Outer with the partial key "Title", the key becomes
			// "Outer+Inner.Title". The namespace is not part of it.
			AddDeclaringType(source, context);

			// Make the last type part of the key
			source.Append('.');
			source.Append(partialKey);

			return source.ToString();
		}

		private static void AddDeclaringType(StringBuilder builder, Type context)
		{
			if (context.DeclaringType != null)
			{
				AddDeclaringType(builder, context.DeclaringType);
			}

			// The '+' goes only between type names, never before the outermost one.
			if (builder.Length > 0)
			{
				builder.Append('+');
			}

			builder.Append(context.Name);
		}
	}

}
