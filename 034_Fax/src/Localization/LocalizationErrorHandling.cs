/*
 * Enumerates the localization error-handling modes; Log is first, so it is the default.
 */
namespace Fax.Localization
{
    public enum LocalizationErrorHandling
    {
        Log,
        Throw,
        Suppress,
    }
}
