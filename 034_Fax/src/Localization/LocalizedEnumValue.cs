using System;
using Fax.Text;

namespace Fax.Localization
{
	/// <summary>
	/// Provides localized access to an enumeration value.
	/// </summary>
	public class LocalizedEnumValue : LocalizedString
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedEnumValue"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public LocalizedEnumValue(Enum value) : this(value, EnumFormatterOption.Default)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedEnumValue"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public LocalizedEnumValue(Enum value, EnumFormatterOption formatterOption) : this(value, formatterOption.ToString(), EnumFormatter.FormatUser(value, formatterOption))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedEnumValue"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="referenceValue">The reference value.</param>
		public LocalizedEnumValue(Enum value, string referenceValue) : this(value, "Custom", referenceValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedEnumValue"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="provider">The provider.</param>
		public LocalizedEnumValue(Enum value, ILocalizationProvider provider) : this(value, EnumFormatterOption.Default, provider)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedEnumValue"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="provider">The provider.</param>
		public LocalizedEnumValue(Enum value, EnumFormatterOption formatterOption, ILocalizationProvider provider) : this(value, formatterOption.ToString(), EnumFormatter.FormatUser(value, formatterOption), provider)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedEnumValue"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="referenceValue">The reference value.</param>
		/// <param name="provider">The provider.</param>
		public LocalizedEnumValue(Enum value, string referenceValue, ILocalizationProvider provider) : this(value, "Custom", referenceValue, provider)
		{
		}

		/// <summary>
		/// The key is the enum member name plus a suffix, for example "Red.Default" or
		/// "Red.Custom", so a custom label never takes the same entry as a formatted one. The enum
		/// type becomes the context.
		/// </summary>
		private LocalizedEnumValue(Enum value, string keySuffix, string referenceValue) : base(value.GetType(), value + "." + keySuffix, referenceValue)
		{
		}

		private LocalizedEnumValue(Enum value, string keySuffix, string referenceValue, ILocalizationProvider provider) : base(value.GetType(), provider, value + "." + keySuffix, referenceValue)
		{
		}
	}
}
