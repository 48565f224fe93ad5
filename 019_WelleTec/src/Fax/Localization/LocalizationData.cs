using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Fax.Localization
{
    /// <summary>
    /// Describes a localization pool. A Localization pool is typically a collection of localized 
    /// strings that belong to a certain application/component/assembly.
    /// </summary>
    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    [DebuggerDisplay("Value={Value} ({Language})")]
    public class LocalizationData : ILocalizationData
    {
        /// <summary>
        /// Parameterless constructor for data contract deserialization; all members stay null until
        /// set.
        /// </summary>
        public LocalizationData() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ILocalizationData"/> class.
        /// </summary>
        public LocalizationData(string pool, string key, string language, string value)
        {
            // Values are stored as given without checks; the copy constructor throws on a null
            // item before reaching this.
            this.Pool = pool;
            this.Key = key;
            this.Language = language;
            this.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of this class by coping the values provided in
        /// an instance of <see cref="ILocalizationData"/>.
        /// </summary>
        /// <param name="item">The object to copy</param>
        public LocalizationData(ILocalizationData item)
            : this(item.Pool, item.Key, item.Language, item.Value)
        {
        }

        /// <summary>
        /// The value of the localization data element.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// The language of the localization data element.
        /// </summary>
        [DataMember]
        public string Language { get; set; }

        /// <summary>
        /// The key of the localization data element.
        /// </summary>
        [DataMember]
        public string Key { get; set; }

        /// <summary>
        /// The pool of the localization data element.
        /// </summary>
        [DataMember]
        public string Pool { get; set; }
    }
}
