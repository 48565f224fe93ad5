/*
 * Where content sits vertically: top, bottom or centre.
 */
namespace Fax.Imaging
{
    using Fax.Localization;

    public enum VerticalAlignment
    {
        Top,
        Bottom,
        Center
    };
}
