/*
 * Extends the IOemInfo info provider with two methods that return the event log name and the event
 * source name as strings.
 */
namespace Fax.Configuration
{
    public interface IOemInfoProvider : IConfigurationInfoProvider<IOemInfo>
    {
        string GetSafeOemEventLogName();
        string GetSafeOemEventSourceName();
    }
}
