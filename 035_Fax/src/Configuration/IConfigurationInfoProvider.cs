/*
 * Declares a covariant provider of a T through Info and SafeInfo, with an AlreadyGotInfo flag and
 * ClearCache.
 */
using System;

namespace Fax.Configuration
{
    [CLSCompliant(true)]
    public interface IConfigurationInfoProvider<out T> where T: class
    {
        T Info { get; }
        T SafeInfo { get; }
        bool AlreadyGotInfo { get; }
        void ClearCache();
    }
}
