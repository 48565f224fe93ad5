/*
 * Two states telling whether a reboot is needed or not.
 */
namespace Fax.Configuration
{
    public enum RebootStatus
    {
        NotRequired,
        Required
    }
}
