/*
 * Describes one language for serialization: its culture name, native display name, whether users
 * can pick it, and a collation setting. The static helpers build descriptors through
 * LocalizationHelper and pick the best one from a set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace Fax.Localization
{
    [CLSCompliant(true)]
    [DataContract(Namespace = "")]
    [DebuggerDisplay("CultureName={CultureName}, NativeName={NativeName}")]
    public class LanguageDescriptor
    {
        [DataMember]
        public string CultureName { get; set; }

        [DataMember]
        public string NativeName { get; set; }

        [DataMember]
        public bool IsUserSelectable { get; set; }

        [DataMember]
        public string Collation { get; set; }

        /// <summary>
        /// Fills only CultureName and NativeName; IsUserSelectable and Collation stay at their
        /// defaults.
        /// </summary>
        public static LanguageDescriptor GetDescriptor(string language)
        {
            var cultureInfo = LocalizationHelper.GetCultureInfo(language);
            return new LanguageDescriptor { CultureName = cultureInfo.Name, NativeName = cultureInfo.NativeName };
        }

        /// <summary>
        /// A language that LocalizationHelper doesn't report as specific is turned into a specific
        /// culture first.
        /// </summary>
        public static LanguageDescriptor GetSpecificDescriptor(string language)
        {
            var specificCultureInfo = LocalizationHelper.IsSpecific(language)
                ? LocalizationHelper.GetCultureInfo(language)
                : LocalizationHelper.CreateSpecificCulture(language);
            return GetDescriptor(specificCultureInfo.Name);
        }

        /// <summary>
        /// availableLanguages is enumerated twice, and First throws InvalidOperationException when
        /// no descriptor carries the matched name.
        /// </summary>
        public static LanguageDescriptor FindBestMatch(IEnumerable<LanguageDescriptor> availableLanguages, string desiredLanguage)
        {
            string match = LocalizationHelper.FindBestMatch(availableLanguages.Select(item => item.CultureName), desiredLanguage);
            return availableLanguages.First(item => item.CultureName == match);
        }

        public override string ToString()
        {
            return NativeName;
        }
    }
}
