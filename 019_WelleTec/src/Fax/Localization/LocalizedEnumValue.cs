using System;
using Fax.Text;

namespace Fax.Localization
{
    /// <summary>
    /// A localized value based on an enum.
    /// </summary>
    public class LocalizedEnumValue : LocalizedString
    {
        /// <summary>
        /// Initializes a new instance of this class. The constructor uses the
        /// default <see cref="EnumFormatterOption"/>.
        /// </summary>
        public LocalizedEnumValue(Enum value)
            : this(value, EnumFormatterOption.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public LocalizedEnumValue(Enum value, EnumFormatterOption formatterOption)
            : this(value, formatterOption.ToString(), EnumFormatter.FormatUser(value, formatterOption))
        {
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public LocalizedEnumValue(Enum value, string referenceValue)
            : this(value, "Custom", referenceValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of this class. The constructor uses the
        /// default <see cref="EnumFormatterOption"/>.
        /// </summary>
        public LocalizedEnumValue(Enum value, ILocalizationProvider provider)
            : this(value, EnumFormatterOption.Default, provider)
        {
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public LocalizedEnumValue(Enum value, EnumFormatterOption formatterOption, ILocalizationProvider provider)
            : this(value, formatterOption.ToString(), EnumFormatter.FormatUser(value, formatterOption), provider)
        {
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public LocalizedEnumValue(Enum value, string referenceValue, ILocalizationProvider provider)
            : this(value, "Custom", referenceValue, provider)
        {
        }

        /// <summary>
        /// The key is the enum member name, then the suffix; for Status.Failed with StartCaps the
        /// partial key is "Failed.StartCaps", under a context key built from the enum type.
        /// </summary>
        private LocalizedEnumValue(Enum value, string keySuffix, string referenceValue)
            : base(value.GetType(), value + "." + keySuffix, referenceValue)
        {
        }

        /// <summary>
        /// The custom overloads use the suffix "Custom", so a custom reference text has its own key
        /// apart from the formatted ones.
        /// </summary>
        private LocalizedEnumValue(Enum value, string keySuffix, string referenceValue, ILocalizationProvider provider)
            : base(value.GetType(), provider, value + "." + keySuffix, referenceValue)
        {
        }
    }
}
