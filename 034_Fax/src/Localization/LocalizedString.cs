using System.Diagnostics;
using System.Globalization;

namespace Fax.Localization
{
	/// <summary>
	/// A localized string.
	/// </summary>
	[DebuggerDisplay("Pool={Pool}, Key={Key}, ReferenceValue={ReferenceValue}")]
	public class LocalizedString : LocalizedResource<string>
	{
		private readonly object[] parameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedString" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="key">The key.</param>
		/// <param name="referenceValue">The reference value.</param>
		public LocalizedString(System.Type context, string key, string referenceValue) : base(context, key, referenceValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedString" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="key">The key.</param>
		/// <param name="referenceValue">The reference value.</param>
		/// <param name="parameters">The parameters.</param>
		public LocalizedString(System.Type context, string key, string referenceValue, params object[] parameters) : base(context, key, referenceValue)
		{
			// Non-localized arguments are turned into strings once here, so later changes to the
			// objects passed in do not show up in the output.
			this.parameters = EvaluateParameters(parameters);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedString"/> class.
		/// </summary>
		/// <param name="context">The context in which to find the string through a specified provider.</param>
		/// <param name="provider">The provider in which to find the string.</param>
		/// <param name="key">The entry within the context to find.</param>
		/// <param name="referenceValue">The default value to return should that string not be available.</param>
		public LocalizedString(System.Type context, ILocalizationProvider provider, string key, string referenceValue) : base(context, key, referenceValue, provider)
		{
		}


		/// <summary>
		/// Gets the localized string.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="enableFeedback">Whether to turn on feedback mode for 'referenceValue'.  If null, the provider's setting is respected.</param>
		/// <returns>The localized string.</returns>
		public override string Get(CultureInfo culture, bool? enableFeedback = null)
		{
			var original = Provider.Localize(Pool, Key, culture, ReferenceValue, enableFeedback);

			if(parameters != null && parameters.Length > 0)
			{
				// Evaluate against string format with provided parameters.
				var evaluated = new string[parameters.Length];
				for (var i = 0; i < parameters.Length; i++)
				{
					// A nested LocalizedString is resolved in the same culture as the outer
					// string, but it uses its own provider's feedback setting rather than the one
					// passed in.
					if (parameters[i] is LocalizedString)
						evaluated[i] = ((LocalizedString)parameters[i]).Get(culture);
					else
						evaluated[i] = (string)parameters[i];
				}

				// The localized text must have placeholders that fit the number of parameters, or
				// string.Format throws FormatException.
				return string.Format(original, evaluated);
			}

			return original;
		}

		private static object[] EvaluateParameters(object[] args)
		{
			var evaluated = new object[args.Length];
			for (var i = 0; i < args.Length; i++)
			{
				if (args[i] is LocalizedString)
					evaluated[i] = args[i];
				else
					evaluated[i] = (args[i] != null ? args[i].ToString() : "(null)");
			}

			return evaluated;
		}

		public override string ToString()
		{
			return Get();
		}

	}
}
