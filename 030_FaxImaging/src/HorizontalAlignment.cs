/*
 * Where content sits horizontally: left edge, right edge or centre.
 */
namespace Fax.Imaging
{
    using Fax.Localization;

    public enum HorizontalAlignment
    {
        Left,
        Right,
        Center
    };
}
