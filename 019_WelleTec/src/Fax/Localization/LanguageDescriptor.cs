using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace Fax.Localization
{
    /// <summary>
    /// Describes a certain language.
    /// </summary>
    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    [DebuggerDisplay("CultureName={CultureName}, NativeName={NativeName}")]
    public class LanguageDescriptor
    {
        /// <summary>
        /// Gets or sets the name of the culture as specifyed by Microsoft's CultureInfo class.
        /// </summary>
        [DataMember]
        public string CultureName { get; set; }

        /// <summary>
        /// Gets or sets the display name for the language.
        /// </summary>
        /// <remarks>
        /// The native name of a language is the name of the language in the language itself.
        /// </remarks>
        [DataMember]
        public string NativeName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the language is user selectable in the user interface.
        /// </summary>
        [DataMember]
        public bool IsUserSelectable { get; set; }

        /// <summary>
        /// Gets or sets the collation as it defined in SQL server.
        /// </summary>
        [DataMember]
        public string Collation { get; set; }

        /// <summary>
        /// Gets a description of a certain language.
        /// </summary>
        public static LanguageDescriptor GetDescriptor(string language)
        {
            // An unknown culture name resolves to the invariant culture, whose Name is empty, so
            // the descriptor then carries an empty CultureName.
            var options = LocalizationHelper.GetCultureInfo(language);
            return new LanguageDescriptor { CultureName = options.Name, NativeName = options.NativeName };
        }

        /// <summary>
        /// Gets a descriptor for a specific language.
        /// </summary>
        public static LanguageDescriptor GetSpecificDescriptor(string language)
        {
            // A neutral name such as "fr" is widened through the fixed mapping, giving "fr-FR";
            // the invariant name also goes down that path.
            var cultureInfo = LocalizationHelper.IsSpecific(language) ?
                LocalizationHelper.GetCultureInfo(language) :
                LocalizationHelper.CreateSpecificCulture(language);

            return GetDescriptor(cultureInfo.Name);
        }

        /// <summary>
        /// Finds the best match.
        /// </summary>
        public static LanguageDescriptor FindBestMatch(IEnumerable<LanguageDescriptor> availableLanguages, string desiredLanguage)
        {
            // The match comes from names only; First then picks the first descriptor with that
            // name, so duplicates resolve to the earliest one.
            var match = LocalizationHelper.FindBestMatch(availableLanguages.Select(item => item.CultureName), desiredLanguage);
            // The sequence is enumerated twice, so it should be a materialized collection rather
            // than a one-shot query.
            return availableLanguages.First(item => item.CultureName == match);
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this <see cref="LanguageDescriptor"/>.
        /// </summary>
        public override string ToString()
        {
            return NativeName;
        }
    }
}
