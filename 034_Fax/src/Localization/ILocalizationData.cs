/*
 * Declares one read-only, CLS-compliant localization record: value, language, key and pool.
 */
using System;

namespace Fax.Localization
{
    [CLSCompliant(true)]
    public interface ILocalizationData
    {
        string Value { get; }
        string Language { get; }
        string Key { get; }
        string Pool { get; }
    }
}
