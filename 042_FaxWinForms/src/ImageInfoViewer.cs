/*
 * Lists an image's size, resolution and page count as header and value label pairs in a two-column
 * table. Both setting SourceImage and loading the control rebuild the table from scratch, so it
 * always matches the current image. A null image leaves the table empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fax.Localization;

namespace Fax.WinForms
{
  public partial class ImageInfoViewer : UserControl
  {
    private Image sourceImage = null;

    public ImageInfoViewer() { InitializeComponent(); }

    public Image SourceImage
    {
      get { return sourceImage; }
      set
      {
        sourceImage = value;
        RefreshInfo(sourceImage);
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      RefreshInfo(SourceImage);
    }

    private void RefreshInfo(Image image)
    {
      // Removes the previous labels first so repeated refreshes don't stack rows.
      infoPanel.Controls.Clear();
      if (image == null)
        return;

      AddInfo(new LocalizedString(GetType(), "ImageWidthHeader", "Width"), image.Width);
      AddInfo(new LocalizedString(GetType(), "ImageHeightHeader", "Height"), image.Height);
      AddInfo(new LocalizedString(GetType(), "ImageHorizontalResolutionHeader", "Horizontal Resolution"), image.HorizontalResolution);
      AddInfo(new LocalizedString(GetType(), "ImageVerticalResolutionHeader", "Vertical Resolution"), image.VerticalResolution);
      // Counts frames along the page dimension, so a three-page TIFF shows 3.
      AddInfo(new LocalizedString(GetType(), "ImageTotalPagesHeader", "Total Pages"), image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page));
    }

    /// <summary>
    /// Adds the header before the value, so the two-column table places each pair on one row in the
    /// order the rows were added.
    /// </summary>
    private void AddInfo<TValue>(string headerText, TValue info)
    {
      Label header = new Label();
      header.Text = headerText;
      infoPanel.Controls.Add(header);

      Label valueLabel = new Label();
      valueLabel.Text = info.ToString();
      infoPanel.Controls.Add(valueLabel);
    }
  }
}
