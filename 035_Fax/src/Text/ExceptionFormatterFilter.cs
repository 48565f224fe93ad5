/*
 * Selects whether FormatUser writes every error, only the first or only the last.
 */
namespace Fax.Text
{
    public enum ExceptionFormatterFilter
    {
        All,
        Outermost,
        Innermost
    }
}
