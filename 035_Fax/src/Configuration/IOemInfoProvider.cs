/*
 * Adds safe event log and event source name lookups to the OEM provider.
 */
using System;

namespace Fax.Configuration
{
    public interface IOemInfoProvider : IConfigurationInfoProvider<IOemInfo>
    {
        String GetSafeOemEventLogName();
        String GetSafeOemEventSourceName();
    }
}
