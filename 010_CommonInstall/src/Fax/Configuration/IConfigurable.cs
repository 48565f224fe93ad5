/*
 * Gives the Type of an object's settings and a display name for those settings.
 */
using System;

namespace Fax.Configuration
{

    public interface IConfigurable
    {
        Type SettingsType { get; }
        string SettingsDisplayName { get; }
    }
}
