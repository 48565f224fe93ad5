/*
 * Enumerates three culture match outcomes; NoMatch is first, so it is the default value.
 */
namespace Fax.Localization
{
    public enum CultureMatchType
    {
        NoMatch,
        GoodMatch,
        MisMatch,
    }
}
