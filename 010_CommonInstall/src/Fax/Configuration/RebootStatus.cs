/*
 * Two reboot states. NotRequired is 0, so it is the default value.
 */
namespace Fax.Configuration
{
    public enum RebootStatus
    {
        NotRequired,
        Required
    }
}
