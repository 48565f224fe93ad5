/*
 * Seven image file formats, from the CCITT Group 3 and 4 encodings to Wmp.
 */
namespace Fax.Imaging
{
    public enum FaxFileFormat
    {
        CcittG3,

        CcittG4,

        Jpeg,

        Gif,

        Bmp,

        Png,

        Wmp,
    }
}
