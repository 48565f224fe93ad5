/*
 * Describes a page image on each axis by three linked values: length in inches, pixel count and
 * pixels per inch, plus a margin. Factory methods take any two of the three per axis, in inches or
 * millimetres, and the public constructor derives the third. The XPS, TIFF and raster readers
 * return one descriptor per page in page order. Rotate swaps the axes for quarter turns. The
 * content helpers subtract margin and optional padding in inches, then convert back to pixels at
 * that axis's resolution. Every transformation returns a new value rather than changing the
 * receiver.
 */
namespace Fax.Imaging
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Windows.Xps.Packaging;
	using System.Xml;
	using Fax.Applications;
	using Fax.Imaging.Tiff;
	using Fax.Localization;
	using Fax.Metrics.Performance;

	/// <summary>
	/// Holds image pixel resolution and dimensions.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "")]
	public struct ImageDescriptor
	{
		/// <summary>
		/// Horizontal resolution, in pixels per inch.
		/// </summary>
		[DataMember()]
		// ReSharper disable once InconsistentNaming
		internal double horizontalResolution;

		/// <summary>
		/// Vertical resolution, in pixels per inch.
		/// </summary>
		[DataMember()]
		// ReSharper disable once InconsistentNaming
		internal double verticalResolution;

		// ReSharper disable once InconsistentNaming
		[DataMember()]
		internal int pixelHeight;

		// ReSharper disable once InconsistentNaming
		[DataMember()]
		internal int pixelWidth;

		/// <summary>
		/// Page width, in inches.
		/// </summary>
		[DataMember()]
		// ReSharper disable once InconsistentNaming
		internal double width;

		/// <summary>
		/// Page height, in inches.
		/// </summary>
		[DataMember()]
		// ReSharper disable once InconsistentNaming
		internal double height;

		/// <summary>
		/// Measured in inches like width and height, because GetContentArea and the
		/// CalculateContent methods subtract it directly from those values; the public six-argument
		/// constructor sets it to an empty Border.
		/// </summary>
		[DataMember()]
		internal Border margin;

		/// <summary>
		/// Creates an image descriptor using the page dimensions to calculate pixel counts.
		/// </summary>
		/// <param name="width">Page width, in inches.</param>
		/// <param name="height">Page height, in inches.</param>
		/// <param name="horizontalResolution">Horizontal resolution, in pixels per inch.</param>
		/// <param name="verticalResolution">Vertical resolution, in pixels per inch.</param>
		/// <returns><see cref="ImageDescriptor"/> of dimensions.</returns>
		public static ImageDescriptor FromInchesAndResolution(
			double width,
			double height,
			double horizontalResolution,
			double verticalResolution)
		{
			// Passing null for both pixel counts makes the constructor derive them as length times
			// resolution, rounded.
			return new ImageDescriptor(
				width,
				height,
				null,
				null,
				horizontalResolution,
				verticalResolution);
		}

		/// <summary>
		/// Creates an image descriptor using the page dimensions to calculate pixel counts.
		/// </summary>
		/// <param name="width">Page width, in millimeters.</param>
		/// <param name="height">Page height, in millimeters.</param>
		/// <param name="horizontalResolution">Horizontal resolution, in pixels per inch.</param>
		/// <param name="verticalResolution">Vertical resolution, in pixels per inch.</param>
		/// <returns><see cref="ImageDescriptor"/> of dimensions.</returns>
		public static ImageDescriptor FromMillimetersAndResolution(
			double width,
			double height,
			double horizontalResolution,
			double verticalResolution)
		{
			// Converts millimetres to inches at 25.4 mm per inch before delegating; e.g. 210 × 297
			// mm at 200 ppi becomes 8.268 × 11.693 in and rounds to 1654 × 2339 pixels.
			return FromInchesAndResolution(
				width / 25.4,
				height / 25.4,
				horizontalResolution,
				verticalResolution);
		}

		/// <summary>
		/// Creates an image descriptor using the number of pixels per side to calculate physical size.
		/// </summary>
		/// <remarks>
		/// The pixel width and height alone don't determine the resolution or image physical size.
		/// The resolution must also be provided.
		/// </remarks>
		/// <param name="pixelWidth">Page width, in pixels.</param>
		/// <param name="pixelHeight">Page height, in pixels.</param>
		/// <param name="horizontalResolution">Horizontal resolution, in pixels per inch.</param>
		/// <param name="verticalResolution">Vertical resolution, in pixels per inch.</param>
		/// <returns><see cref="ImageDescriptor"/> of dimensions.</returns>
		public static ImageDescriptor FromPixelsAndResolution(
			int pixelWidth,
			int pixelHeight,
			double horizontalResolution,
			double verticalResolution)
		{
			// Physical size is left null so the constructor computes it as pixels divided by
			// resolution, e.g. 1728 px at 200 ppi gives 8.64 in.
			return new ImageDescriptor(
				null,
				null,
				pixelWidth,
				pixelHeight,
				horizontalResolution,
				verticalResolution);
		}

		/// <summary>
		/// The constructor derives resolution as pixels divided by inches, so a zero length gives
		/// an infinite (or, with zero pixels, NaN) resolution rather than an exception.
		/// </summary>
		public static ImageDescriptor FromInchesAndPixels(double width, double height, int pixelWidth, int pixelHeight)
		{
			return new ImageDescriptor(width, height, pixelWidth, pixelHeight, null, null);
		}

		public static ImageDescriptor FromMillimetersAndPixels(double width, double height, int pixelWidth, int pixelHeight)
		{
			// Same millimetre-to-inch conversion as FromMillimetersAndResolution, with resolution
			// then derived from the fixed pixel counts.
			return FromInchesAndPixels(width / 25.4, height / 25.4, pixelWidth, pixelHeight);
		}

		// HACK: relies on XPS pages using 96 pixels/inch, which is ridiculous, but works for now.
		public static ImageDescriptor[] FromXpsDocument(string xpsFile)
		{
			// Starting at page 0 with a count of -1 selects every page in the document.
			return FromXpsDocumentHelper(xpsFile, 0, -1);
		}

		// HACK: relies on XPS pages using 96 pixels/inch, which is ridiculous, but works for now.
		public static ImageDescriptor[] FromXpsDocument(string xpsFile, int pageStart, int pageCount)
		{
			return FromXpsDocumentHelper(xpsFile, pageStart, pageCount);
		}

		private static ImageDescriptor[] FromXpsDocumentHelper(string xpsFile, int pageStart, int pageCount)
		{
			return FromXpsDocumentWorker(xpsFile, pageStart, pageCount);
		}

		/// <summary>
		/// Opens the package read-only, flattens the pages of all fixed documents into one list,
		/// applies the page window, then reads one descriptor per selected page; each stage is
		/// timed in its own profiler scope.
		/// </summary>
		private static ImageDescriptor[] FromXpsDocumentWorker(string xpsFile, int pageStart, int pageCount)
		{
			IProfiler performance = ApplicationServices.Get<ProfilerProvider>().Record("FromXpsDocumentWorker.OpenXps");
			using (XpsDocument document = new XpsDocument(xpsFile, FileAccess.Read))
			{
				// Ends the timing of the open step once the document exists; the later scopes end
				// when their using blocks dispose them.
				performance.RecordResult();
				IXpsFixedPageReader[] sequence;
				using (IProfiler readXps = ApplicationServices.Get<ProfilerProvider>().Record("FromXpsDocumentWorker.FixedDocumentSequenceReader"))
				{
					IXpsFixedDocumentSequenceReader reader = document.FixedDocumentSequenceReader;
					if (reader == null)
					{
						throw new InvalidOperationException((string)new LocalizedString(
							typeof(ImageDescriptor),
							"ExpectedFixedDocumentSequenceReader",
							"XPS file is expected to contain a fixed document sequence reader."));
					}

					// Pages are counted across document boundaries, so pageStart is an index into
					// the whole sequence; skipping past the end yields an empty list rather than
					// an error.
					IEnumerable<IXpsFixedPageReader> pages = reader.FixedDocuments
						.SelectMany(documentReader => documentReader.FixedPages)
						.Skip(pageStart);
					// -1 means no upper limit; Take with zero or any other negative count yields
					// nothing, which the empty check below turns into an exception.
					if (pageCount != -1)
					{
						pages = pages.Take(pageCount);
					}

					// Materialising here resolves the page readers while the document is still
					// open and makes the count below exact.
					sequence = pages.ToArray();
				}

				int pageTotal;
				using (ApplicationServices.Get<ProfilerProvider>().Record("FromXpsDocumentWorker.GetPageCount"))
				{
					pageTotal = sequence.Length;
				}

				// Throws both for a document without pages and for a window that selects none,
				// e.g. a pageStart past the last page.
				if (pageTotal < 1)
				{
					throw new InvalidOperationException((string)new LocalizedString(
						typeof(ImageDescriptor),
						"ExpectedFixedDocumentPages",
						"XPS document must have pages."));
				}

				// With -1, or a pageCount larger than the pages left, the array is sized to the
				// pages actually found.
				if (pageCount == -1 || pageCount > pageTotal)
				{
					pageCount = pageTotal;
				}

				var descriptors = new ImageDescriptor[pageCount];
				for (int i = 0; i < pageCount; i++)
				{
					descriptors[i] = GetPageDescriptor(sequence, i);
				}

				document.Close();
				return descriptors;
			}
		}

		private static ImageDescriptor GetPageDescriptor(IXpsFixedPageReader[] sequence, int i)
		{
			// Reads the page XML forward and stops at the first node named FixedPage, whose Width
			// and Height attributes give the page size.
			XmlReader reader = sequence[i].XmlReader;
			while (reader.Read())
			{
				switch (reader.Name)
				{
					case "FixedPage":
						double width = GetDoubleAttribute(reader, "Width");
						double height = GetDoubleAttribute(reader, "Height");
						// Sizes are rounded half up to whole pixels with resolution fixed at 96,
						// so inches are derived; e.g. Width 793.7 becomes 794 px and 794 / 96 ≈
						// 8.27 in.
						return new ImageDescriptor(
							null,
							null,
							(int?)(width + 0.5),
							(int?)(height + 0.5),
							96.0,
							96.0
							);
				}
			}

			// Reached only when the reader runs out of nodes without meeting a FixedPage element.
			throw new InvalidOperationException((string)new LocalizedString(
				typeof(ImageDescriptor),
				"MissingFixedPage",
				"XPS page must have a 'FixedPage' element."));
		}

		private static double GetDoubleAttribute(XmlReader reader, string attributeName)
		{
			string widthAttribute = reader.GetAttribute(attributeName);
			if (widthAttribute == null)
			{
				throw new InvalidOperationException((string)new LocalizedString(
					typeof(ImageDescriptor),
					"MissingAttribute",
					"Document should have a '{0}' attribute.",
					new object[] { attributeName }));
			}

			// Invariant culture makes "793.7" parse the same under any thread locale; text that is
			// not a number makes double.Parse throw FormatException.
			return double.Parse(widthAttribute, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The -1 all-pages value becomes a null count for TiffHelper; any other count, including
		/// zero, is passed through unchanged.
		/// </summary>
		public static ImageDescriptor[] FromTiffFile(string sourceFile, int pageStart, int pageCount)
		{
			return TiffHelper.EnumerateImageDescriptors(
				sourceFile,
				pageStart,
				pageCount != -1 ? (int?)pageCount : null).ToArray();
		}

		/// <summary>
		/// System.Drawing reports Width and Height in pixels and resolution in dots per inch, so
		/// inches are derived, e.g. 1700 px at 200 dpi gives 8.5 in.
		/// </summary>
		public static ImageDescriptor FromRasterImage(Image imageSource)
		{
			return FromPixelsAndResolution(
				imageSource.Width,
				imageSource.Height,
				imageSource.HorizontalResolution,
				imageSource.VerticalResolution);
		}

		/// <summary>
		/// Each page image from ImageHelper becomes one descriptor, in the order the pages are
		/// returned.
		/// </summary>
		public static ImageDescriptor[] FromRasterFile(string rasterFile, int pageStart, int pageCount)
		{
			return ImageHelper.GetPages(rasterFile, pageStart, pageCount)
				.Select(FromRasterImage)
				.ToArray();
		}

		/// <summary>
		/// Accepts exactly two of the three measurements per axis and derives the third. Supplying
		/// all three, or fewer than two, on either axis throws InvalidOperationException, with the
		/// horizontal axis checked first. The margin starts empty.
		/// </summary>
		public ImageDescriptor(double? width, double? height, int? pixelWidth, int? pixelHeight, double? horizontalResolution, double? verticalResolution)
		{
			if (width != null && pixelWidth != null && horizontalResolution != null)
			{
				throw new InvalidOperationException((string)new LocalizedString(
					typeof(ImageDescriptor),
					"SuppliedAllThreeValues.Horizontal",
					"Only two of the three horizontal measurements can be supplied."));
			}

			if (height != null && pixelHeight != null && verticalResolution != null)
			{
				throw new InvalidOperationException((string)new LocalizedString(
					typeof(ImageDescriptor),
					"SuppliedAllThreeValues.Vertical",
					"Only two of the three vertical measurements can be supplied."));
			}

			// Together the two clauses reject every case with at most one value: a missing length
			// needs both others, and so does a missing pixel count. A missing resolution together
			// with a missing length is caught by the first clause.
			if ((width == null && (pixelWidth == null || horizontalResolution == null)) ||
				(pixelWidth == null && (width == null || horizontalResolution == null)))
			{
				throw new InvalidOperationException((string)new LocalizedString(
					typeof(ImageDescriptor),
					"SuppliedLessThanTwoValues.Horizontal",
					"At least two of the three horizontal measurements must be supplied."));
			}

			if ((height == null && (pixelHeight == null || verticalResolution == null)) ||
				(pixelHeight == null && (height == null || verticalResolution == null)))
			{
				throw new InvalidOperationException((string)new LocalizedString(
					typeof(ImageDescriptor),
					"SuppliedLessThanTwoValues.Vertical",
					"At least two of the three vertical measurements must be supplied."));
			}
			// Each derived value uses only the two supplied ones, so the assignment order does not
			// matter. Pixel counts go through CalculatePixels and are rounded, while length and
			// resolution are plain divisions; e.g. 8.5 in with 1728 px gives about 203.29 ppi.
			this.width = width == null ? (double)(int)pixelWidth / (double)horizontalResolution : (double)width;
			this.pixelWidth = pixelWidth == null ? CalculatePixels((double)width, (double)horizontalResolution) : (int)pixelWidth;
			this.horizontalResolution = horizontalResolution == null ? (double)pixelWidth / (double)width : (double)horizontalResolution;
			this.height = height == null ? (double)(int)pixelHeight / (double)verticalResolution : (double)height;
			this.pixelHeight = pixelHeight == null ? CalculatePixels((double)height, (double)verticalResolution) : (int)pixelHeight;
			this.verticalResolution = verticalResolution == null ? (double)pixelHeight / (double)height : (double)verticalResolution;
			this.margin = new Border();
		}

		/// <summary>
		/// Copies all six measurements without revalidating them and replaces only the margin.
		/// </summary>
		public ImageDescriptor(ImageDescriptor original, Border margin)
			: this(
				original.width,
				original.height,
				original.pixelWidth,
				original.pixelHeight,
				original.horizontalResolution,
				original.verticalResolution,
				margin
				)
		{ }

		/// <summary>
		/// Stores already-consistent values unchanged, so copies and rotations skip validation and
		/// never re-derive or re-round anything.
		/// </summary>
		private ImageDescriptor(
			double width,
			double height,
			int pixelWidth,
			int pixelHeight,
			double horizontalResolution,
			double verticalResolution,
			Border margin)
		{
			this.width = width;
			this.height = height;
			this.pixelWidth = pixelWidth;
			this.pixelHeight = pixelHeight;
			this.horizontalResolution = horizontalResolution;
			this.verticalResolution = verticalResolution;
			this.margin = margin;
		}

		/// <summary>
		/// The margin is rotated first, for every input. Quarter turns swap each horizontal
		/// measurement with its vertical counterpart, while None and a half turn keep the axes. A
		/// value outside the four cases throws ArgumentOutOfRangeException.
		/// </summary>
		public ImageDescriptor Rotate(Rotation rotation)
		{
			var newMargin = this.margin.Rotate(rotation);
			switch (rotation)
			{
				case Rotation.None:
					return new ImageDescriptor(this.width, this.height, this.pixelWidth, this.pixelHeight, this.horizontalResolution, this.verticalResolution, newMargin);
				case Rotation.Clockwise90:
					return new ImageDescriptor(this.height, this.width, this.pixelHeight, this.pixelWidth, this.verticalResolution, this.horizontalResolution, newMargin);
				case Rotation.Clockwise180:
					return new ImageDescriptor(this.width, this.height, this.pixelWidth, this.pixelHeight, this.horizontalResolution, this.verticalResolution, newMargin);
				case Rotation.Clockwise270:
					return new ImageDescriptor(this.height, this.width, this.pixelHeight, this.pixelWidth, this.verticalResolution, this.horizontalResolution, newMargin);
				default:
					throw new ArgumentOutOfRangeException("rotation");
			}
		}

		public double HorizontalResolution
		{
			get { return this.horizontalResolution; }
		}

		public double VerticalResolution
		{
			get { return this.verticalResolution; }
		}

		public int PixelWidth
		{
			get { return this.pixelWidth; }
		}

		public int PixelHeight
		{
			get { return this.pixelHeight; }
		}

		public Size PixelSize { get { return new Size(this.PixelWidth, this.PixelHeight); } }

		public double Width
		{
			get { return this.width; }
		}

		public double Height
		{
			get { return height; }
		}

		public Border Margin { get { return this.margin; } }

		/// <summary>
		/// Returns the area inside the margin, at the same resolution and with an empty margin.
		/// Pixel counts are truncated rather than rounded, and inches are recomputed from them;
		/// e.g. 8.5 in with 0.25 in margins at 200 ppi gives 1600 px and 8.0 in.
		/// </summary>
		public ImageDescriptor GetContentArea()
		{
			var horizontal = this.Width - this.margin.Left - this.margin.Right;
			var vertical = this.Height - this.margin.Top - this.margin.Bottom;
			var pixelWidth = (int)(horizontal * this.HorizontalResolution);
			var pixelHeight = (int)(vertical * VerticalResolution);
			return new ImageDescriptor(
				null,
				null,
				pixelWidth,
				pixelHeight,
				this.HorizontalResolution,
				this.VerticalResolution);
		}

		/// <summary>
		/// Pixel offset of the content's left edge: margin plus padding in inches, times
		/// resolution, rounded; e.g. 0.25 + 0.1 in at 200 ppi gives 70.
		/// </summary>
		public int CalculateContentPixelLeft(Border padding = new Border())
		{
			return CalculatePixels(this.Margin.Left + padding.Left, this.HorizontalResolution);
		}

		public int CalculateContentPixelTop(Border padding = new Border())
		{
			return CalculatePixels(this.Margin.Top + padding.Top, this.VerticalResolution);
		}

		/// <summary>
		/// Subtracts margin and padding on both sides in inches before a single rounding; e.g. 8.5
		/// − 0.25 − 0.25 in at 203 ppi gives 1624, where GetContentArea would truncate instead.
		/// </summary>
		public int CalculateContentPixelWidth(Border padding = new Border())
		{
			return CalculatePixels(this.Width, this.Margin.Left + padding.Left, this.margin.Right + padding.Right, this.HorizontalResolution);
		}

		public int CalculateContentPixelHeight(Border padding = new Border())
		{
			return CalculatePixels(this.Height, this.Margin.Top + padding.Top, this.margin.Bottom + padding.Bottom, this.VerticalResolution);
		}

		/// <summary>
		/// Crops in inches before converting, so the result is rounded once instead of rounding
		/// each part separately.
		/// </summary>
		public static int CalculatePixels(double length, double crop1, double crop2, double resolution)
		{
			return CalculatePixels(length - crop1 - crop2, resolution);
		}

		/// <summary>
		/// Math.Round without a mode rounds midpoints to even, so 2.5 becomes 2 and 3.5 becomes 4,
		/// before the cast to int.
		/// </summary>
		private static int CalculatePixels(double length, double resolution)
		{
			return (int)Math.Round(length * resolution);
		}
	}
}
