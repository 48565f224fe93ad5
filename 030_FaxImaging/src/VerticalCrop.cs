/*
 * Which edge is cut when cropping vertically: top, bottom or both.
 */
namespace Fax.Imaging
{
    using Fax.Localization;

    public enum VerticalCrop
    {
        Top,
        Bottom,
        Both
    };
}
