/*
 * Builds XPS packages from page images or XAML, and renders XPS pages back into raster fax files.
 * FromFax copies each image into its own fixed page, then sizes and centres it on a portrait or
 * landscape page chosen by FaxFormatter. FromXaml hands a loaded paginator to XpsDocumentWriter.
 * The ToRaster overloads walk a page range and pair each page with one FaxFormatterWork entry,
 * which gives the expected source size, the scale, the rotation and the output format. The pages
 * are then encoded into a single stream or one file per page. Each conversion runs its work
 * through XpsHelper.WpfInvoker, and Render reads the shared ToRasterBitmapScalingMode field.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using Fax.Collections;
using Fax.IO;
using Fax.Localization;
using Size = System.Windows.Size;

namespace Fax.Imaging {
	/// <summary>
	///	XPS文档转换器
	/// </summary>
	public static class XpsConverter {
		/// <summary>
		/// 将传真文件转换为XPS文档
		/// </summary>
		/// <param name="faxFiles">传真文档文件列表（存储传真文档各页面图片）</param>
		/// <param name="xpsFile">输出XPS文档文件名</param>
		public static void FromFax(IEnumerable<string> faxFiles, string xpsFile) {
			//进入线程封锁状态
			XpsHelper.WpfInvoker(() => FromFaxSta(faxFiles, xpsFile));
		}

		/// <summary>
		/// Writes one fixed document inside one sequence, with exactly one fixed page per input
		/// file, in the order the enumerable yields them.
		/// </summary>
		private static void FromFaxSta(IEnumerable<string> pageFiles, string xpsFile) {
			// The empty check runs only after the package has been written and closed, so the
			// output file exists by the time the ArgumentException is raised.
			var sourceFilesEmpty = true;

			// Holds the temporary PNG files created for unsupported formats until the whole
			// package is finished.
			using (var disposer = new BatchDisposer()) {
				using (var document = new XpsDocument(xpsFile, FileAccess.Write)) {
					IXpsFixedDocumentSequenceWriter documentSeqWriter = document.AddFixedDocumentSequence();
					IXpsFixedDocumentWriter documentWriter = documentSeqWriter.AddFixedDocument();

					foreach (string sourceFileName in pageFiles) {
						sourceFilesEmpty = false;

						IXpsFixedPageWriter fixedPageWriter = documentWriter.AddFixedPage();

						string xpsFileName;
						ImageDescriptor sourceDescriptor;
						ImageFormat sourceFormat;

						// The image is opened only to read its format, size and resolution. It is
						// disposed before its bytes are copied, so the file can be opened again
						// for reading.
						using (var sourceImage = System.Drawing.Image.FromFile(sourceFileName)) {
							ImageFormat xpsCompatibleFormat = FilterToXpsSupportedRasterTypes(sourceImage.RawFormat);

							// Any format other than JPEG or TIFF (for example BMP or GIF) is
							// re-encoded as PNG into a temporary file, and that file is copied
							// instead of the original.
							if (xpsCompatibleFormat.Guid != sourceImage.RawFormat.Guid) {
								var tempFile = FileHelper.GetTempFile();
								disposer.Add(tempFile);
								xpsFileName = tempFile.Path;
								sourceFormat = ImageFormat.Png;
								sourceImage.Save(xpsFileName, sourceFormat);
							} else {
								xpsFileName = sourceFileName;
								sourceFormat = sourceImage.RawFormat;
							}

							// The first two arguments are left null and only the pixel size and
							// resolution are supplied; WriteXml later reads Width and Height from
							// this descriptor and multiplies them by 96.
							sourceDescriptor = new ImageDescriptor(
							                                       null, null,
							                                       sourceImage.Width, sourceImage.Height,
							                                       sourceImage.HorizontalResolution, sourceImage.VerticalResolution
								);
						}

						// The declared image type has to match the bytes that are copied: PNG for
						// re-encoded files, otherwise the original JPEG or TIFF type.
						XpsImage xpsImage = fixedPageWriter.AddImage(RasterToXpsImageType(sourceFormat));

						using (FileStream sourceStream = File.OpenRead(xpsFileName)) {
							using (Stream targetStream = xpsImage.GetStream()) {
								foreach (byte[] chunk in GetChunks(sourceStream, 4096)) {
									targetStream.Write(chunk, 0, chunk.Length);
								}
							}
						}

						// The image part is committed before the page markup that refers to its
						// Uri is written.
						xpsImage.Commit();

						XmlWriter xmlWriter = fixedPageWriter.XmlWriter;
						WriteXml(xmlWriter, xpsImage.Uri.ToString(), sourceDescriptor);

						// Commits run from the innermost writer outward: the page, then the
						// document, then the sequence.
						fixedPageWriter.Commit();
					}

					documentWriter.Commit();
					documentSeqWriter.Commit();
					document.Close();
				}
			}

			if (sourceFilesEmpty) {
				throw new ArgumentException(new LocalizedString(typeof(XpsConverter), "NoPageFiles", "Cannot build an XPS when there are no page files."), "pageFiles");
			}
		}

		/// <summary>
		/// Yields chunks of the stream sized by its Length, so the stream must support Length. The
		/// same array is reused between iterations, so each chunk must be consumed before the next
		/// is requested. For example, 10000 bytes with a maximum of 4096 yields 4096, 4096 and then
		/// 1808; the last chunk uses a new array of exactly that size, so chunk.Length is correct
		/// for every write.
		/// </summary>
		private static IEnumerable<byte[]> GetChunks(Stream stream, int maxChunkSize) {
			var buffer = new byte[maxChunkSize];
			var bytesRemaining = stream.Length;

			while (bytesRemaining > 0) {
				long bytesToRead = Math.Min(bytesRemaining, maxChunkSize);
				if (bytesToRead != buffer.Length) {
					buffer = new byte[bytesToRead];
				}
				stream.Read(buffer, 0, (int)bytesToRead);
				yield return buffer;
				bytesRemaining -= bytesToRead;
			}
		}

		/// <summary>
		///	检查图片格式是否当前使用转换器支持。不支持时，以PNG格式替代。
		/// </summary>
		/// <param name="format">原始图片格式</param>
		/// <returns>过滤后的图片格式</returns>
		private static ImageFormat FilterToXpsSupportedRasterTypes(ImageFormat format) {
			// Only JPEG and TIFF pass through unchanged; every other format maps to PNG, which
			// matches the conversion performed in FromFaxSta.
			return format.Guid == ImageFormat.Jpeg.Guid || format.Guid == ImageFormat.Tiff.Guid
				       ? format
				       : ImageFormat.Png;
		}

		/// <summary>
		/// Mirrors FilterToXpsSupportedRasterTypes, so any format that is not JPEG or TIFF is
		/// treated as PNG.
		/// </summary>
		private static XpsImageType RasterToXpsImageType(ImageFormat format) {
			if (format.Guid == ImageFormat.Jpeg.Guid) {
				return XpsImageType.JpegImageType;
			} else if (format.Guid == ImageFormat.Tiff.Guid) {
				return XpsImageType.TiffImageType;
			} else {
				return XpsImageType.PngImageType;
			}
		}

		/// <summary>
		/// Lets FaxFormatter choose between two targets, 8.5 by 11 and 11 by 8.5 at 96 DPI. It may
		/// shrink the image to fit but may not crop or rotate it. It then writes FixedPage markup
		/// sized to the chosen target and returns that target descriptor.
		/// </summary>
		private static ImageDescriptor WriteXml(
			XmlWriter xmlWriter,
			string imageResource,
			ImageDescriptor sourceDescriptor) {
			var settings = new FaxFormatterAutoFitSettings {
				AllowReductionToFit = true,
				AllowCroppingToFit = false,
				AllowSlightCroppingToFit = false,
				AllowRotateToFit = false
			};

			var formatterSettings = new FaxFormatterSettings {
				AutoFitSettings = settings
				, AvailableTargets = new List<FaxFormatterTargetSettings> {
					new FaxFormatterTargetSettings { Target = new ImageDescriptor(8.5, 11, null, null, 96, 96) }
					, new FaxFormatterTargetSettings { Target = new ImageDescriptor(11, 8.5, null, null, 96, 96) }
				}
			};

			FaxFormatterWork formatterWork = FaxFormatter.Format(sourceDescriptor, formatterSettings);
			ImageDescriptor targetDescriptor = formatterWork.Target;

			// The page size is the pixel size of the chosen target.
			var targetSize = new System.Drawing.SizeF(targetDescriptor.PixelWidth, targetDescriptor.PixelHeight);

			// The fitted size is the source Width and Height multiplied by the formatter's scale
			// and then by 96, so it is in the same units as the page size.
			var fittedSize = new Size(
				sourceDescriptor.Width*formatterWork.Scale*96,
				sourceDescriptor.Height*formatterWork.Scale*96);

			// Centres the image by splitting the spare space on each axis. For example, a page
			// height of 1056 and a fitted height of 528 give a vertical offset of 264.
			var offset = new Point((targetSize.Width - fittedSize.Width)/2, (targetSize.Height - fittedSize.Height)/2);

			// InvariantCulture keeps '.' as the decimal separator in these attribute values
			// whatever the thread culture is.
			string docViewport = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
				offset.X,
				offset.Y,
				fittedSize.Width,
				fittedSize.Height);

			// The viewbox covers the whole source image, so the brush maps all of it into the
			// viewport rectangle.
			string docViewbox = string.Format(System.Globalization.CultureInfo.InvariantCulture, "0,0,{0},{1}",
				sourceDescriptor.Width*96,
				sourceDescriptor.Height*96);

			// The markup is a single Path whose geometry is the full page rectangle and whose fill
			// is an ImageBrush that draws the image only inside the viewport. Every start element
			// is closed by the matching WriteEndElement calls below.
			xmlWriter.WriteStartElement("FixedPage");
			xmlWriter.WriteAttributeString("Width", targetSize.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlWriter.WriteAttributeString("Height", targetSize.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlWriter.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
			xmlWriter.WriteAttributeString("xml:lang", "en-US");
			xmlWriter.WriteStartElement("Path");
			xmlWriter.WriteStartElement("Path.Fill");
			xmlWriter.WriteStartElement("ImageBrush");
			xmlWriter.WriteAttributeString("TileMode", "None");
			xmlWriter.WriteAttributeString("Viewbox", docViewbox);
			xmlWriter.WriteAttributeString("ViewboxUnits", "Absolute");
			xmlWriter.WriteAttributeString("Viewport", docViewport);
			xmlWriter.WriteAttributeString("ViewportUnits", "Absolute");
			xmlWriter.WriteAttributeString("ImageSource", imageResource);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Path.Data");
			xmlWriter.WriteStartElement("PathGeometry");
			xmlWriter.WriteStartElement("PathFigure");
			xmlWriter.WriteAttributeString("StartPoint", "0,0");
			xmlWriter.WriteAttributeString("IsClosed", "true");
			xmlWriter.WriteStartElement("PolyLineSegment");
			// Together with StartPoint 0,0 and IsClosed, these three points outline the whole
			// page.
			xmlWriter.WriteAttributeString("Points", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},0 {0},{1} 0,{1}", targetSize.Width, targetSize.Height));
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();

			return targetDescriptor;
		}

		/// <summary>
		///	将XAML文档转换为XPS文档
		/// </summary>
		/// <param name="xamlFile">XAML文档文件名</param>
		/// <param name="xpsFile">输出XPS文档文件名</param>
		public static void FromXaml(string xamlFile, string xpsFile) {
			XpsHelper.WpfInvoker(() => FromXamlSta(xamlFile, xpsFile));
		}

		/// <summary>
		/// Reads the file as UTF-8 XAML. The root object must implement IDocumentPaginatorSource,
		/// otherwise NotSupportedException is thrown before the output file is created.
		/// </summary>
		private static void FromXamlSta(string xamlFile, string xpsFile) {
			using (var reader = new StreamReader(xamlFile, System.Text.Encoding.UTF8)) {
				using (XmlReader xmlReader = XmlReader.Create(reader)) {
					var source = System.Windows.Markup.XamlReader.Load(xmlReader) as IDocumentPaginatorSource;
					if (source == null) {
						throw new NotSupportedException(new LocalizedString(typeof(XpsConverter), "ExpectedDocumentPaginatorSource", "Text file contains invalid characters and cannot be converted."));
					}

					using (var document = new XpsDocument(xpsFile, FileAccess.Write)) {
						XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);
						writer.Write(source.DocumentPaginator);
						document.Close();
					}
				}
			}
		}

		/// <summary>
		/// A pageCount of -1 means every page from pageStart to the end of the document.
		/// </summary>
		public static void ToRaster(string xpsFile, FaxFormatterWork[] work, string faxFile) {
			ToRaster(xpsFile, 0, -1, work, faxFile);
		}

		public static void ToRaster(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, string faxFile) {
			// FileMode.Create overwrites an existing file at this path.
			using (var outputStream = new FileStream(faxFile, FileMode.Create, FileAccess.ReadWrite)) {
				ToRaster(xpsFile, pageStart, pageCount, work, outputStream);
			}
		}

		public static void ToRaster(string xpsFile, FaxFormatterWork[] work, Stream stream) {
			ToRaster(xpsFile, 0, -1, work, stream);
		}

		public static void ToRaster(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, Stream stream) {
			//进入线程封锁状态
			XpsHelper.WpfInvoker(() => ToRasterSta(xpsFile, pageStart, pageCount, work, stream));
		}

		/// <summary>
		/// getFileName receives the zero-based index within the requested range, not the absolute
		/// page number.
		/// </summary>
		public static void ToRaster(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, Func<int, string> getFileName) {
			XpsHelper.WpfInvoker(() => ToRasterSta(xpsFile, pageStart, pageCount, work, getFileName));
		}

		/// <summary>
		/// Bitmap scaling mode for drawing the scaled page in Render; it is used only when the
		/// scale is not 1.0, and it is static, so a change affects all later conversions.
		/// </summary>
		internal static BitmapScalingMode ToRasterBitmapScalingMode = BitmapScalingMode.HighQuality;

		/// <summary>
		/// A lazy iterator: the XPS document stays open until enumeration finishes or the
		/// enumerator is disposed. The page numbers are absolute, but work is indexed from the
		/// start of the range. For example, pageStart 2 and pageCount -1 on a 5-page document give
		/// pageCount 3, which renders pages 2, 3 and 4 with work[0], work[1] and work[2].
		/// </summary>
		private static IEnumerable<BitmapSource> ToRasterPages(string xpsFile, int pageStart, int pageCount,
			FaxFormatterWork[] work) {
			using (var xpsDocument = new XpsDocument(xpsFile, FileAccess.Read)) {
				FixedDocumentSequence fixedDocumentSequence = xpsDocument.GetFixedDocumentSequence();

				if (fixedDocumentSequence == null) {
					throw new
						InvalidOperationException(
							                          new
								                          LocalizedString(typeof(XpsConverter), "ExpectedFixedDocumentSequence", "XPS file is expected to contain a fixed document sequence."));
				}

				DocumentPaginator documentPaginator = fixedDocumentSequence.DocumentPaginator;

				if (pageCount == -1) {
					pageCount = documentPaginator.PageCount - pageStart;
				}

				for (int pageIndex = 0; pageIndex < pageCount; pageIndex++) {
					// work must contain at least one entry for each page in the range; otherwise
					// rendering stops at the first page that has no entry.
					if (pageIndex >= work.Length) {
						throw
							new
								ArgumentOutOfRangeException("work",
								                            new
									                            LocalizedString(typeof(XpsConverter), "PageIndexOutOfRange", "Cannot render page {0}.  Formatter work has {1} pages.",
									                                            pageIndex, work.Length));
					}

					yield return RenderPage(documentPaginator, pageStart + pageIndex, work[pageIndex]);
				}

				xpsDocument.Close();
			}
		}

		/// <summary>
		/// Writes each page to its own file, using a fresh encoder built from that page's
		/// FileFormat.
		/// </summary>
		private static void ToRasterSta(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work, Func<int, string> getFileName) {
			int pageIndex = 0;

			foreach (BitmapSource image in ToRasterPages(xpsFile, pageStart, pageCount, work)) {
				BitmapEncoder encoder;
				using (var targetFileStream = new FileStream(getFileName(pageIndex), FileMode.Create, FileAccess.ReadWrite)) {
					encoder = GetRasterEncoder(work[pageIndex].FileFormat);
					var frame = BitmapFrame.Create(image);
					encoder.Frames.Add(frame);
					encoder.Save(targetFileStream);
				}
				pageIndex++;
			}
		}

		/// <summary>
		/// Builds one encoder from the first work entry's format and adds every page to it as a
		/// frame. First throws if work is empty.
		/// </summary>
		private static void ToRasterSta(string xpsFile, int pageStart, int pageCount, FaxFormatterWork[] work,
			Stream faxFileStream) {
			BitmapEncoder encoder = GetRasterEncoder(work.First().FileFormat);

			foreach (BitmapSource image in ToRasterPages(xpsFile, pageStart, pageCount, work)) {
				BitmapMetadata metadata = null;
				// Only TIFF frames receive metadata: a comment and IFD tag 292 set to 0. Frames
				// for other encoders get no metadata.
				if (encoder is TiffBitmapEncoder) {
					metadata = new BitmapMetadata("tiff");
					metadata.Comment = "Jackalope";
					metadata.SetQuery("/ifd/{ushort=292}", 0);
				}
				BitmapFrame frame = BitmapFrame.Create(image, null, metadata, null);
				encoder.Frames.Add(frame);
			}

			// The stream is written only once, after every page has been rendered and added.
			encoder.Save(faxFileStream);
		}

		/// <summary>
		/// Checks that the page size, rounded to the nearest whole unit, equals the work's source
		/// pixel size before rendering; for example, a width of 815.6 rounds to 816.
		/// </summary>
		private static BitmapSource RenderPage(DocumentPaginator paginator, int pageIndex, FaxFormatterWork work) {
			if (pageIndex >= paginator.PageCount) {
				throw new ArgumentOutOfRangeException("pageIndex");
			}

			BitmapSource result;
			using (DocumentPage page = paginator.GetPage(pageIndex)) {
				if ((int) (page.Size.Width + 0.5) != work.Source.PixelWidth) {
					throw new InvalidOperationException(new LocalizedString(typeof(XpsConverter), "UnexpectedSourceWidth", "The element's width does not match the expected width.  Expected: {0}; Actual:{1}", page.Size.Width, work.Source.PixelWidth));
				}
				if ((int) (page.Size.Height + 0.5) != work.Source.PixelHeight) {
					throw new InvalidOperationException(new LocalizedString(typeof(XpsConverter), "UnexpectedSourceHeight", "The element's height does not match the expected height.  Expected: {0}; Actual:{1}", page.Size.Height, work.Source.PixelHeight));
				}
				result = Render(page.Visual, work);
			}
			return result;
		}

		/// <summary>
		/// Fills the whole target with white, then draws the page clipped to the source content
		/// area. At scale 1.0 the page is rotated as a visual and drawn straight onto the target.
		/// Otherwise it is first rasterized at content size, then scaled and rotated as bitmaps,
		/// and finally drawn at the origin.
		/// </summary>
		private static BitmapSource Render(Visual page, FaxFormatterWork work) {
			ImageDescriptor sourceContentArea = work.Source.GetContentArea();

			((FixedPage) page).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			((FixedPage) page).VerticalAlignment = System.Windows.VerticalAlignment.Center;

			var target = new RenderTargetBitmap(
				work.Target.PixelWidth,
				work.Target.PixelHeight,
				work.Target.HorizontalResolution,
				work.Target.VerticalResolution,
				PixelFormats.Default);

			var page0Font = new ContainerVisual();
			page0Font.Clip =
				new RectangleGeometry(
					new Rect(
						work.Source.CalculateContentPixelLeft(),
						work.Source.CalculateContentPixelTop(),
						sourceContentArea.CalculateContentPixelWidth(),
						sourceContentArea.CalculateContentPixelHeight()
						)
					);
			// The page visual becomes a child of the clipping container, so the clip and any
			// transform set on the container apply to it.
			page0Font.Children.Add(page);
			ReleaseXpsPageResourcesHack(page);

			var page0Back = new DrawingVisual();
			using (DrawingContext context = page0Back.RenderOpen()) {
				context.DrawRectangle(Brushes.White, null,
				                      new Rect(0, 0, work.Target.PixelWidth, work.Target.PixelHeight));
			}

			target.Render(page0Back);

			if (work.Scale == 1.0) {
				// At scale 1.0 there is no intermediate bitmap; the rotation is set on the
				// container and the page renders directly into the target.
				page0Font.Transform = GetRotationTransform(work.Rotate, sourceContentArea.PixelHeight, sourceContentArea.PixelHeight);
				target.Render(page0Font);
			} else {
				// The intermediate bitmap is sized to the content area, so the clipped page is
				// rasterized at source resolution before any scaling.
				var page0Untransformed = new RenderTargetBitmap(
					sourceContentArea.PixelWidth,
					sourceContentArea.PixelHeight,
					sourceContentArea.HorizontalResolution,
					sourceContentArea.VerticalResolution,
					PixelFormats.Default);
				page0Untransformed.Render(page0Font);

				// TransformedBitmap properties must be set between BeginInit and EndInit.
				var page0Scaled = new TransformedBitmap();
				page0Scaled.BeginInit();
				page0Scaled.Source = page0Untransformed;
				page0Scaled.Transform = new ScaleTransform(work.Scale, work.Scale, 0, 0);
				page0Scaled.EndInit();

				var page0Rotated = new TransformedBitmap();
				page0Rotated.BeginInit();
				page0Rotated.Source = page0Scaled;
				// The rotation centre comes from the content area's unscaled width and height.
				page0Rotated.Transform = GetRotationTransform(work.Rotate, sourceContentArea.PixelWidth,
				                                              sourceContentArea.PixelHeight);
				page0Rotated.EndInit();

				var drawingGroup = new DrawingGroup();
				// The scaling mode is attached to the drawing group, so it controls how the
				// transformed bitmap is resampled when it is drawn.
				RenderOptions.SetBitmapScalingMode(drawingGroup, ToRasterBitmapScalingMode);
				drawingGroup.Children.Add(new ImageDrawing(page0Rotated,
					new Rect(0,
						0,
						page0Rotated.PixelWidth,
						page0Rotated.PixelHeight)));

				var page0Result = new DrawingVisual();

				using (DrawingContext context = page0Result.RenderOpen()) {
					context.DrawDrawing(drawingGroup);
				}

				target.Render(page0Result);
				ReleaseXpsPageResourcesHack(page);
			}

			return target;
		}

		/// <summary>
		/// Rotates about the centre of the given width and height. Rotation.None returns the
		/// identity transform, and any other unlisted value throws.
		/// </summary>
		private static Transform GetRotationTransform(Rotation rotation, double width, double height) {
			switch (rotation) {
				case Rotation.Clockwise180:
					return new RotateTransform(180, width/2, height/2);
				case Rotation.Clockwise270:
					return new RotateTransform(270, width/2, height/2);
				case Rotation.Clockwise90:
					return new RotateTransform(90, width/2, height/2);
				case Rotation.None:
					return Transform.Identity;
				default:
					throw
						new
							ArgumentOutOfRangeException("rotation", new LocalizedString(typeof(XpsConverter), "GetRotationTransform.RotationOutOfRange", "Rotation {0} is not supported.", rotation));
			}
		}

		/// <summary>
		/// Casts the visual to FixedPage, so any other visual type throws InvalidCastException, and
		/// then forces a layout pass on it.
		/// </summary>
		internal static void ReleaseXpsPageResourcesHack(Visual page) {
			((FixedPage) page).UpdateLayout();
		}

		internal static void ReleaseXpsPageResourcesHack(DocumentPage page) {
			ReleaseXpsPageResourcesHack(page.Visual);
		}

		/// <summary>
		/// CCITT G3 and G4 both produce a TIFF encoder and differ only in compression. A new
		/// encoder is returned on every call, because an encoder keeps the frames added to it.
		/// </summary>
		public static BitmapEncoder GetRasterEncoder(FaxFileFormat fileFormat) {
			switch (fileFormat) {
				case FaxFileFormat.CcittG3:
					return new TiffBitmapEncoder {Compression = TiffCompressOption.Ccitt3};
				case FaxFileFormat.CcittG4:
					return new TiffBitmapEncoder {Compression = TiffCompressOption.Ccitt4};
				case FaxFileFormat.Jpeg:
					return new JpegBitmapEncoder();
				case FaxFileFormat.Gif:
					return new GifBitmapEncoder();
				case FaxFileFormat.Bmp:
					return new BmpBitmapEncoder();
				case FaxFileFormat.Png:
					return new PngBitmapEncoder();
				case FaxFileFormat.Wmp:
					return new WmpBitmapEncoder();
				default:
					throw new ArgumentOutOfRangeException("fileFormat");
			}
		}

		/// <summary>
		/// Black and white maps to a 1-bit format and grayscale to 8-bit gray; colour uses the
		/// default pixel format.
		/// </summary>
		public static System.Windows.Media.PixelFormat GetPixelFormat(FaxColorMode colorMode) {
			switch (colorMode) {
				case FaxColorMode.BlackAndWhite:
					return PixelFormats.BlackWhite;
				case FaxColorMode.Grayscale:
					return PixelFormats.Gray8;
				case FaxColorMode.Color:
					return PixelFormats.Default;
				default:
					throw new ArgumentOutOfRangeException("colorMode");
			}
		}

		/// <summary>
		/// Builds the content rectangle from the descriptor's calculated pixel left, top, width and
		/// height.
		/// </summary>
		public static Rect GetContentRect(ImageDescriptor image) {
			return new Rect(image.CalculateContentPixelLeft(), image.CalculateContentPixelTop(), image.CalculateContentPixelWidth(), image.CalculateContentPixelHeight());
		}
	}
}
