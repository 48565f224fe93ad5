/*
 * Declares a settings Type and its display name for a configurable item.
 */
using System;

namespace Fax.Configuration
{
    public interface IConfigurable
    {
        Type SettingsType
        {
            get;
        }

        String SettingsDisplayName
        {
            get;
        }
    }
}
