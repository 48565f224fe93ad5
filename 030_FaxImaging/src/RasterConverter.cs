using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Fax.Localization;

namespace Fax.Imaging
{
	/// <summary>
	/// This class converts a raster thing into another raster thing.
	/// </summary>
	public static class RasterConverter
	{

		/// <summary>
		/// Format an image so that it fits with specific padding, orientation, and DPI.
		/// </summary>
		/// <param name="imageSource">An image to format.</param>
		/// <param name="work">The work that <paramref name="imageSource" /> needs to be converted to.</param>
		/// <returns>This returns a <see cref="Bitmap" /> which is a new instance.</returns>
		public static Image Format(Image imageSource, FaxFormatterWork work)
		{
			// When no work is needed a clone is returned, so the caller always owns and disposes
			// the result, the same as on the formatting path.
			if (!work.RequiresActualWork())
			{
				return (Image)imageSource.Clone();
			}

			LocalizedString unsupportedRotation = new LocalizedString(typeof(RasterConverter), "UnsupportedTargetRotation", "Rotation of {0} is not supported.", work.Rotate);
			ImageDescriptor targetOrientedImageDescriptor;
			// The canvas is laid out in the pre-rotation orientation: for a quarter turn the
			// target descriptor is rotated the opposite way, so that the later RotateFlip lands on
			// the requested target size. A half turn keeps the same width and height, so it needs
			// no swap.
			switch (work.Rotate)
			{
				case Rotation.None:
					targetOrientedImageDescriptor = work.Target;
					break;
				case Rotation.Clockwise90:
					targetOrientedImageDescriptor = work.Target.Rotate(Rotation.Clockwise270);
					break;
				case Rotation.Clockwise180:
					targetOrientedImageDescriptor = work.Target;
					break;
				case Rotation.Clockwise270:
					targetOrientedImageDescriptor = work.Target.Rotate(Rotation.Clockwise90);
					break;
				default:
					throw new NotSupportedException(unsupportedRotation);
			}

			// This bitmap is handed back to the caller on success and disposed in the catch block
			// on any failure, so it never leaks.
			Bitmap unrotatedImage = new Bitmap(targetOrientedImageDescriptor.PixelWidth, targetOrientedImageDescriptor.PixelHeight);
			try
			{
				// The resolution is set before drawing so that the returned image carries the
				// target DPI.
				unrotatedImage.SetResolution((float)targetOrientedImageDescriptor.HorizontalResolution, (float)targetOrientedImageDescriptor.VerticalResolution);
				// create the new image
				using (Graphics target = Graphics.FromImage(unrotatedImage))
				{
					// clean it up
					target.Clear(Color.White);
					// resize and repackage it
					Rectangle targetRect = new Rectangle(targetOrientedImageDescriptor.CalculateContentPixelLeft(work.Padding), targetOrientedImageDescriptor.CalculateContentPixelTop(work.Padding), targetOrientedImageDescriptor.CalculateContentPixelWidth(work.Padding), targetOrientedImageDescriptor.CalculateContentPixelHeight(work.Padding));
					// The source rectangle uses no padding, so the whole content area of the
					// source is scaled into the padded target area.
					Rectangle sourceRect = new Rectangle(work.Source.CalculateContentPixelLeft(default(Border)), work.Source.CalculateContentPixelTop(default(Border)), work.Source.CalculateContentPixelWidth(default(Border)), work.Source.CalculateContentPixelHeight(default(Border)));

					target.DrawImage(imageSource, targetRect, sourceRect, GraphicsUnit.Pixel);
				}
				// Rotation runs after drawing because the image was composed in the unrotated
				// orientation.
				switch (work.Rotate)
				{
					case Rotation.None:
						return unrotatedImage;
					case Rotation.Clockwise90:
						unrotatedImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
						break;
					case Rotation.Clockwise180:
						unrotatedImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
						break;
					case Rotation.Clockwise270:
						unrotatedImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
						break;
					default:
						throw new NotSupportedException(unsupportedRotation);
				}
				return unrotatedImage;
			}
			catch
			{
				unrotatedImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Formats the specified source images.
		/// </summary>
		/// <param name="sourceImages">The source images.</param>
		/// <returns></returns>
		public static IEnumerable<Image> Format(IEnumerable<ImageWork> sourceImages)
		{
			// This is lazy: each image is formatted only when it is enumerated, and the caller
			// disposes every result.
			return from sourceImage in sourceImages select Format(sourceImage.Image, sourceImage.Work);
		}		

		/// <summary>
		/// Converts the input files to output pages.
		/// </summary>
		/// <param name="sourceImageFiles">The source image files.</param>
		/// <returns></returns>
		public static IEnumerable<Image> Format(IEnumerable<ImageFileWork> sourceImageFiles)
		{
			// This is lazy and streams one page at a time, so a multi-page file is never held in
			// memory all at once.
			foreach (var sourceImageFile in sourceImageFiles)
			{
				foreach (var page in ImageHelper.GetPages(sourceImageFile.FileName))
				{
					yield return Format(page, sourceImageFile.Work);
				}
			}
		}

		/// <summary>
		/// Every page except the first is disposed once the consumer moves past it. The first page
		/// is kept alive, since the multi-page writer may still need it after later pages are
		/// added.
		/// </summary>
		private static IEnumerable<Image> FormatDispose(IEnumerable<ImageFileWork> sourceImageFiles)
		{
			bool isFirstPage = true;
			foreach (var page in Format(sourceImageFiles))
			{
				// A null in a using statement is allowed and simply disposes nothing.
				using (isFirstPage ? null : page)
				{
					yield return page;
				}
				isFirstPage = false;
			}
		}

		/// <summary>
		/// Formats the specified source image files.
		/// </summary>
		/// <param name="sourceImageFiles">The source image files.</param>
		/// <param name="outputImageFiles">The output image files.</param>
		/// <param name="format">The format.</param>
		public static void Format(IEnumerable<ImageFileWork> sourceImageFiles, IEnumerable<string> outputImageFiles, ImageFormat format)
		{
			// Zip stops at the shorter sequence. Any extra pages are never formatted, and any
			// extra file names are ignored.
			foreach (var formattedImage in Format(sourceImageFiles).Zip(outputImageFiles, (image, outputFileName) => new { image, outputFileName }))
			{
				using (formattedImage.image)
				{
					formattedImage.image.Save(formattedImage.outputFileName, format);
				}
			}
		}

		/// <summary>
		/// Formats the specified source images.
		/// </summary>
		/// <param name="sourceImageFiles">The source image files.</param>
		/// <param name="outputTifFile">The output tif file.</param>
		public static void Format(IEnumerable<ImageFileWork> sourceImageFiles, string outputTifFile)
		{
			TiffImage.CreateMultipageTiff(outputTifFile, EncoderValue.CompressionCCITT4, new List<PropertyItem>(), FormatDispose(sourceImageFiles));
		}

		/// <summary>
		/// Converts any text into a multi-page TIFF Group 3 image.
		/// </summary>
		/// <param name="sourceText">Source text</param>
		/// <param name="targetDescriptor">Target image dimensions</param>
		/// <param name="targetFile">Target TIFF file</param>
		/// <param name="font">The font used to format the message.</param>
		public static void FromText(string sourceText, ImageDescriptor targetDescriptor, string targetFile, Font font)
		{
			TiffImage.CreateMultipageTiff(targetFile, EncoderValue.CompressionCCITT3, new PropertyItem[] { }, PaginateText(sourceText, font, targetDescriptor));
		}

		/// <summary>
		/// Converts any text into a multi-page TIFF Group 3 image using Arial 14pt.
		/// </summary>
		/// <param name="sourceText">Source text</param>
		/// <param name="targetDescriptor">Target image dimensions</param>
		/// <param name="targetFile">Target TIFF file</param>
		public static void FromText(string sourceText, ImageDescriptor targetDescriptor, string targetFile)
		{
			using (Font font = new Font("Arial", 14))
			{
				RasterConverter.FromText(sourceText, targetDescriptor, targetFile, font);
			}
		}

		#region Private implementation

		/// <summary>
		/// Converts text to one or more bitmap pages, consuming source text along the way.
		/// </summary>
		/// <param name="sourceText">The text to format.</param>
		/// <param name="font">The font used to format the text.</param>
		/// <param name="targetDescriptor">The dimensions for each resulting image.</param>
		/// <returns></returns>
		private static IEnumerable<Image> PaginateText(string sourceText, Font font, ImageDescriptor targetDescriptor)
		{
			using (var solidBrush = new SolidBrush(Color.Black))
			{
				// Render coordinate in inches
				PointF stringLocation = new PointF(targetDescriptor.CalculateContentPixelLeft(default(Border)), targetDescriptor.CalculateContentPixelTop(default(Border)));
				SizeF stringSize = new SizeF(targetDescriptor.CalculateContentPixelWidth(default(Border)), targetDescriptor.CalculateContentPixelHeight(default(Border)));

				RectangleF layoutRectangle = new RectangleF(stringLocation, stringSize);
				StringFormat textStyle = StringFormat.GenericTypographic;

				// Each pass renders what fits on one page and removes those characters from the
				// text. Empty text yields no pages at all.
				while (sourceText.Length > 0)
				{
					Bitmap targetPage = new Bitmap(targetDescriptor.PixelWidth, targetDescriptor.PixelHeight);
					try
					{
						targetPage.SetResolution((float)targetDescriptor.HorizontalResolution, (float)targetDescriptor.VerticalResolution);
						using (Graphics target = Graphics.FromImage(targetPage))
						{
							target.Clear(Color.White);

							int charactersFitted, linesFitted;
							// The measurement uses the same size and format as the drawing, so
							// charactersFitted matches what is drawn. The text that is drawn past
							// that point is clipped by the layout rectangle.
							target.MeasureString(sourceText, font, stringSize, textStyle, out charactersFitted, out linesFitted);
							target.DrawString(sourceText, font, solidBrush, layoutRectangle, textStyle);
							// Without this check the loop would never consume any text and would
							// never end.
							if (charactersFitted == 0)
							{
								// Can't fit anything.  Abort!
								throw new InvalidOperationException(new LocalizedString(typeof(RasterConverter), "NoTextRendered", "No text could be fit on to the page.  Text area may be too small."));
							}
							sourceText = sourceText.Substring(charactersFitted);
						}
						// The page is disposed in the finally block when the consumer asks for the
						// next one, so it has to be used or copied before then.
						yield return targetPage;
					}
					finally
					{
						targetPage.Dispose();
					}
				}
			}
		}

		#endregion
	}
}
