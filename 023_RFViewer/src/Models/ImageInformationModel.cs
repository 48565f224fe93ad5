/*
 * Lists the properties of page images as rows for a table. Each AddImage call appends seven rows
 * to Items. All seven rows carry the same page label, followed by the name, value and description
 * of one property. The physical size is derived from the pixel count and the resolution.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Fax.XamlTools;
using RFViewer.Properties;

namespace RFViewer.Models
{
    /// <summary>Model of the <see cref="ImageInformationWindow"/>: one row per property of each page image added.</summary>
    public class ImageInformationModel : ModelBase
    {
        /// <summary>
        /// Rows are only ever appended, never cleared or merged, so adding the same page twice
        /// lists its properties twice.
        /// </summary>
        public ObservableCollection<ImageInformationItem> Items { get; } = new ObservableCollection<ImageInformationItem>();

        public void AddImage(BitmapSource image, int pageNumber)
        {
            // The label is formatted once and shared by all seven rows of this page.
            var page = string.Format(Resources.ImageInfo_PageNumber_Format, pageNumber);
            Add(page, Resources.ImageInfo_Item_PixelWidth_Name, image.PixelWidth, Resources.ImageInfo_Item_PixelWidth_Description);
            Add(page, Resources.ImageInfo_Item_PixelHeight_Name, image.PixelHeight, Resources.ImageInfo_Item_PixelHeight_Description);
            Add(page, Resources.ImageInfo_Item_HorizontalResolution_Name, image.DpiX, Resources.ImageInfo_Item_HorizontalResolution_Description);
            Add(page, Resources.ImageInfo_Item_VerticalResolution_Name, image.DpiY, Resources.ImageInfo_Item_VerticalResolution_Description);
            // The size in inches is the pixel count divided by the dots per inch, in double
            // arithmetic; for example, 1728 pixels at 204 dpi gives about 8.47.
            Add(page, Resources.ImageInfo_Item_Width_Name, image.PixelWidth / image.DpiX, Resources.ImageInfo_Item_Width_Description);
            Add(page, Resources.ImageInfo_Item_Height_Name, image.PixelHeight / image.DpiY, Resources.ImageInfo_Item_Height_Description);
            Add(page, Resources.ImageInfo_Item_BitsPerPixel_Name, image.Format.BitsPerPixel, Resources.ImageInfo_Item_BitsPerPixel_Description);
        }

        private void Add(string page, string name, object value, string description)
        {
            Items.Add(new ImageInformationItem { PageNumber = page, Name = name, Value = value, Description = description });
        }
    }

    /// <summary>
    /// Value is typed as object because the rows mix ints (pixels, bits per pixel) and doubles
    /// (dpi, inches).
    /// </summary>
    public class ImageInformationItem
    {
        public string PageNumber { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public string Description { get; set; }
    }
}
