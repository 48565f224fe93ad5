/*
 * Annotation that shows a bitmap chosen by the user and sized to fit the document. Editing opens a
 * file dialog, and SetImage(string) does the sizing and loading. It reads the file's pixel size
 * and resolution, scales that to the document's resolution and caps it to part of the page. It
 * then re-centres the item on its old centre, loads the bitmap and hands it to the BitmapSource
 * overload. Load errors come back as exceptions with a localized, file-specific message, which
 * OnEdit shows to the user.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Fax.Imaging;
using Microsoft.Win32;

namespace RFViewer.Models
{
  public class AnnotationImageModel : AnnotationItemModel
  {
    private BitmapSource image;

    /// <summary>
    /// Returns true only when a file was chosen and loaded. A cancelled dialog or a failed load
    /// returns false, and on failure the error message is shown first.
    /// </summary>
    protected override bool OnEdit()
    {
      var filters = new[]
      {
        Properties.Resources.OpenImage_Filter_SupportedFiles,
        Properties.Resources.OpenImage_Filter_AllFiles
      };

      var dialog = new OpenFileDialog
      {
        Filter = string.Join("|", filters)
      };


      // ShowDialog returns a nullable bool, so comparing with true treats both false and null as a
      // cancel.
      if (dialog.ShowDialog(this.TryGetWindow()) != true)
      {
        return false;
      }
      var file = dialog.FileName;

      try
      {

        SetImage(file);
        return true;
      }
      catch (Exception e)
      {
        App.Current.ShowMessage(e.Message);
        return false;
      }
    }

    /// <summary>
    /// Converts the image's size into document pixels and keeps its aspect ratio while capping it.
    /// For example, a 1000x800 image at 200 dpi on a 100 dpi, 2000x1500 document becomes 2000x1600,
    /// then 660x528 after the width cap; 528 is below 750, so the height cap does not apply.
    /// </summary>
    private static void GetUsableImageSize(string file, ImageDocumentModel document, out double width, out double height)
    {
      // Only the first frame of the file is measured.
      var imageDescriptor = ImageDescriptor.FromRasterFile(file, 0, 1).First();

      var absoluteWidth = imageDescriptor.PixelWidth * imageDescriptor.HorizontalResolution / document.HorizontalResolution;
      var absoluteHeight = imageDescriptor.PixelHeight * imageDescriptor.VerticalResolution / document.VerticalResolution;

      width = absoluteWidth;
      height = absoluteHeight;

      // Width is capped at a third of the page width, and the height is scaled by the same ratio.
      if (width > 0.33 * document.PixelWidth)
      {
        width = 0.33 * document.PixelWidth;
        height = height * (width / absoluteWidth);
      }

      // Height is then capped at half the page height, and the width is scaled to match. This
      // second cap runs after the width cap, so both limits hold at the end.
      if (height > 0.50 * document.PixelHeight)
      {
        var cappedHeight = 0.50 * document.PixelHeight;
        width = width * (cappedHeight / height);
        height = cappedHeight;
      }
    }



    /// <summary>
    /// Keeps the item's current centre while it takes the image's size. Surface must be set,
    /// because the sizing reads Surface.Document.
    /// </summary>
    public void SetImage(string fileName)
    {
      try
      {
        var centerX = this.X + this.Width / 2;
        var centerY = this.Y + this.Height / 2;
        double newWidth, newHeight;
        GetUsableImageSize(fileName, Surface.Document, out newWidth, out newHeight);
        this.Width = newWidth;
        this.Height = newHeight;
        this.X = centerX - this.Width / 2;
        this.Y = centerY - this.Height / 2;
        var image = new BitmapImage();
        image.BeginInit();
        // Skipping the image cache and loading on EndInit makes the bitmap read the file now, so
        // the same path is reloaded fresh and the file is not kept open afterwards.
        image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = new Uri(fileName);
        image.EndInit();

        this.SetImage(image);
      }
      catch (OutOfMemoryException e)
      {
        throw new Exception(string.Format(RFViewer.Properties.Resources.Main_DropFiles_Unsupported_Format, Path.GetFileName(fileName)), e);
      }
      catch (NotSupportedException e)
      {
        throw new Exception(string.Format(RFViewer.Properties.Resources.Main_DropFiles_Unsupported_Format, Path.GetFileName(fileName)), e);
      }
      catch (Exception e)
      {
        throw new Exception(string.Format(RFViewer.Properties.Resources.Main_DropFiles_ErrorItem_Format, Path.GetFileName(fileName), e.Message),e);
      }
    }

    public void SetImage(BitmapSource newImage)
    {
      Image = ImagingHelper.MakeTransparent(newImage);
    }

    public BitmapSource Image
    {
      get { return image; }
      private set
      {
        image = value;
        DoPropertyChanged(() => Image);
      }
    }
    /// <summary>
    /// Returning true enables EditCommand, which runs OnEdit to pick a new image.
    /// </summary>
    public override bool CanEdit
    {
      get { return true; }
    }
  }
}
