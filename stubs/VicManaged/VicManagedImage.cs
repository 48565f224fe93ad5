// Stand-in for VicManaged.VicManagedImage (vendor imaging library, not available here): only GetTiffInformation,
// which GrapplerService calls for the resolution and size of a page image. It reads them through System.Drawing.
using System.Drawing;

namespace VicManaged
{
    public static class VicManagedImage
    {
        public static void GetTiffInformation(string fileName, ref int horizontalDpi, ref int verticalDpi, ref int width, ref int height)
        {
            using (var image = Image.FromFile(fileName))
            {
                horizontalDpi = (int)image.HorizontalResolution;
                verticalDpi = (int)image.VerticalResolution;
                width = image.Width;
                height = image.Height;
            }
        }
    }
}
