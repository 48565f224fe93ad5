using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.IO;


namespace RFViewer.Models
{
	/// <summary>
	/// A page of a document; it counts as changed only when rotated or carrying annotations other
	/// than the selection rectangle.
	/// </summary>
	public class PageModel
	{
		public PageModel()
		{
			Annotations = new AnnotationItemModel[0];	// start out empty
		}
		//
		// filename of the TIF this page comes from
		//
		public string FileName { get; set; }

		//
		// how many degrees this page is rotated
		//
		public double Rotation { get; set; }

		//
		// Dirty means one of two things:
		//      1) the page has been rotated
		//	2) the page has been annotated
		//
		public bool IsDirty
		{
			get
			{
				// if the page has been rotated, it's dirty
				if ((int)Rotation % 360 != 0)
				{
					return true;
				}

				//
				// if all items are just selection rectangle, the
				// page has never been touched, so it's not dirty.
				//
				return (from annotation in Annotations where (annotation as AnnotationSelectionRectangleModel) == null
					select annotation).Any();
			}
		}
		//
		// the zero-based page number this page represent
		//
		public int Index { get; set; }

		//
		// the sequential collection of annotation items this page has
		//
		public AnnotationItemModel[] Annotations { get; set; }

		//
		// called once a new image has been saved for this page;
		// the saved image replaces the page's file
		//
		public void Saved(string savedFile)
		{
			//
			// remove all annotation items from the saved image
			//
			Annotations = Annotations.Where( annotation => annotation is AnnotationSelectionRectangleModel ).ToArray();

			//
			// reset the rotation on this page
			//
			Rotation = 0.0f;

			//
			// copy the saved file over the temporary file we used when this instance was created.
			//
			File.Copy(savedFile, FileName, true);
		}

		public BitmapSource GetImage()
		{
			var image = new BitmapImage();
			image.BeginInit();
			// IgnoreImageCache plus OnLoad reads the file fully and closes it, so Saved can later
			// copy over it and a reload shows the new pixels.
			image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.UriSource = new Uri(FileName);
			image.EndInit();
			return image;
		}
	 }
}
