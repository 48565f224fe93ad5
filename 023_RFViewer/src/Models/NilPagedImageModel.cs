using System.Windows;
using System.Windows.Media.Imaging;

namespace RFViewer.Models
{
	//
	//this class represents a ghost entry in the main tab hierachy
	//that has no associated document connected.
	//
	public class NilPagedImageModel : PagedImageModel
	{
		//
		// start out with a single blank page
		//
		public NilPagedImageModel()
		{
			Pages = new[] { new PageModel() };
		}


		/// <summary>
		/// Only the first call creates the blank bitmap; later page changes keep the same image
		/// because there is only one page.
		/// </summary>
		protected override void OnSetCurrentPage(int pageIndex)
		{
			//
			// replace the image with something that looks like an empty page
			//
			if ( CurrentImage == null )
                CurrentImage = new WriteableBitmap(100, 100, 200, 200,
                    System.Windows.Media.PixelFormats.Rgb24, null);
		}

		public override string PageDescription
		{
			get { return RFViewer.Properties.Resources.NilDocument_Description; }
		}
		//
		// this document does not contain an image
		//
		public override bool HasImage
		{
			get
			{
				return false;
			}
		}
		//
		// this document does not support deletion
		//
		protected override void OnDelete()
		{
			
		}
	}
}
