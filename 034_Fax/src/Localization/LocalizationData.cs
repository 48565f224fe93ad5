/*
 * Holds one localized string, the value plus the pool, key and language it belongs to, serialized
 * as a data contract. The copy constructor takes those four values from any ILocalizationData.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Fax.Localization
{
    [DebuggerDisplay("Value={Value} ({Language})")]
    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    public class LocalizationData : ILocalizationData
    {
        public LocalizationData()
        {
        }

        public LocalizationData(string pool, string key, string language, string value)
        {
            Pool = pool;
            Key = key;
            Language = language;
            Value = value;
        }

        public LocalizationData(ILocalizationData item)
            : this(item.Pool, item.Key, item.Language, item.Value)
        {
        }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Pool { get; set; }
    }
}
