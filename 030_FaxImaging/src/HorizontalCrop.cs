/*
 * Which side is cut when cropping horizontally: left, right or both.
 */
namespace Fax.Imaging
{
    using Fax.Localization;

    public enum HorizontalCrop
    {
        Left,
        Right,
        Both
    };
}
