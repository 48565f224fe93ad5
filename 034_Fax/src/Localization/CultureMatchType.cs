namespace Fax.Localization
{
    /// <summary>
    /// Result of comparing a requested culture against an available one.
    /// </summary>
    public enum CultureMatchType
    {
        NoMatch,
        GoodMatch,
        MisMatch,

        // The names LocalizationProvider gives the same matches.
        None = NoMatch,
        Exact = GoodMatch,
        Partial = MisMatch,
    }
}
