/*
 * Builds fax page descriptors from a page size and a fax resolution mode. For A4, Common (which
 * gives the same result as A4), US Letter and US Legal, it pairs the paper size in millimetres
 * with fixed pixel counts from FaxConstants, so the descriptor derives the resolution. For B4 it
 * pairs the paper size with a nominal resolution table, so the pixel counts are derived. Sizes and
 * modes without a table entry surface as exceptions from the switch statements.
 */
namespace Fax.Imaging
{
	using System;
	using System.Drawing;

	public static class ImageDescriptorFactory
	{
		/// <summary>
		/// CommonUnlimitedLength and A3 throw NotSupportedException and an undefined size throws
		/// ArgumentOutOfRangeException; a mode missing from a size's pixel table also throws.
		/// </summary>
		public static ImageDescriptor GetFaxDescriptor(FaxSize size, FaxResolution faxResolution)
		{
			switch (size)
			{
				case FaxSize.Common:
					var common = GetA4PixelSize(faxResolution);
					return ImageDescriptor.FromMillimetersAndPixels(FaxConstants.A4WidthMillimeters, FaxConstants.A4HeightMillimeters, common.Width, common.Height);
				case FaxSize.USLegal:
					var legal = GetLegalPixelSize(faxResolution);
					return ImageDescriptor.FromMillimetersAndPixels(FaxConstants.UsLegalWidthMillimeters, FaxConstants.UsLegalHeightMillimeters, legal.Width, legal.Height);
				case FaxSize.CommonUnlimitedLength:
					throw new NotSupportedException();
				case FaxSize.B4:
					var resolution = GetResolution(faxResolution);
					return ImageDescriptor.FromMillimetersAndResolution(FaxConstants.B4WidthMillimeters, FaxConstants.B4HeightMillimeters, resolution.Width, resolution.Height);
				case FaxSize.A3:
					throw new NotSupportedException();
				case FaxSize.USLetter:
					var usletter = GetUsLetterPixelSize(faxResolution);
					return ImageDescriptor.FromMillimetersAndPixels(FaxConstants.UsLetterWidthMillimeters, FaxConstants.UsLetterHeightMillimeters, usletter.Width, usletter.Height);
				case FaxSize.A4:
					var a4 = GetA4PixelSize(faxResolution);
					return ImageDescriptor.FromMillimetersAndPixels(FaxConstants.A4WidthMillimeters, FaxConstants.A4HeightMillimeters, a4.Width, a4.Height);
				case FaxSize.A4TopMargin:
					// Uses fixed pixels at 200 ppi instead of a paper size, so the inches are
					// derived: 1728 / 200 = 8.64 wide and 2389 / 200 = 11.945 tall.
					return ImageDescriptor.FromPixelsAndResolution(1728, 2389, 200, 200);
				default:
					throw new ArgumentOutOfRangeException("size");
			}
		}

		/// <summary>
		/// Width holds the horizontal and Height the vertical pixels per inch; here it is used only
		/// for B4, where e.g. Standard gives 203 × 98.
		/// </summary>
		private static SizeF GetResolution(FaxResolution faxResolution)
		{
			switch (faxResolution)
			{
				case FaxResolution.Standard:
					return new SizeF(203, 98);
				case FaxResolution.Fine:
					return new SizeF(203, 196);
				case FaxResolution.SuperFine:
					return new SizeF(203, 391);
				case FaxResolution.ThreeByThree:
					return new SizeF(300, 300);
				case FaxResolution.FourByFour:
					return new SizeF(406, 391);
				case FaxResolution.SixBySix:
					return new SizeF(600, 600);
				case FaxResolution.EightByEight:
					return new SizeF(800, 800);
				case FaxResolution.TwelveByTwelve:
					return new SizeF(1200, 1200);
				default:
					throw new ArgumentOutOfRangeException("faxResolution");
			}
		}

		public static Size GetA4PixelSize(FaxResolution resolution)
		{
			switch (resolution)
			{
				case FaxResolution.Standard:
					return new Size(FaxConstants.A4R8Pels, FaxConstants.A4NormalLines);
				case FaxResolution.Fine:
					return new Size(FaxConstants.A4R8Pels, FaxConstants.A4FineLines);
				case FaxResolution.SuperFine:
					return new Size(FaxConstants.A4R8Pels, FaxConstants.A4SuperFineLines);
				case FaxResolution.ThreeByThree:
					return new Size(FaxConstants.A4ThreeHundredPels, FaxConstants.A4ThreeHundredLines);
				case FaxResolution.FourByFour:
					return new Size(FaxConstants.A4FourHundredPels, FaxConstants.A4FourHundredLines);
				case FaxResolution.SixBySix:
					return new Size(FaxConstants.A4SixHundredPels, FaxConstants.A4SixHundredLines);
				case FaxResolution.EightByEight:
					return new Size(FaxConstants.A4EightHundredPels, FaxConstants.A4EightHundredLines);
				case FaxResolution.TwelveByTwelve:
					return new Size(FaxConstants.A4TwelveHundredPels, FaxConstants.A4TwelveHundredLines);
				default:
					throw new ArgumentOutOfRangeException("resolution");
			}
		}

		/// <summary>
		/// Only Standard and Fine are defined, so any finer mode throws and a US Letter descriptor
		/// at SuperFine or above fails.
		/// </summary>
		public static Size GetUsLetterPixelSize(FaxResolution resolution)
		{
			switch (resolution)
			{
				case FaxResolution.Standard:
					return new Size(FaxConstants.LetterPels, FaxConstants.UsLetterNormalLines);
				case FaxResolution.Fine:
					return new Size(FaxConstants.LetterPels, FaxConstants.UsLetterFineLines);
				default:
					throw new ArgumentOutOfRangeException("resolution");
			}
		}

		/// <summary>
		/// Like the US Letter table, this defines only Standard and Fine; every other mode throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static Size GetLegalPixelSize(FaxResolution resolution)
		{
			switch (resolution)
			{
				case FaxResolution.Standard:
					return new Size(FaxConstants.LegalPels, FaxConstants.LegalNormalLines);
				case FaxResolution.Fine:
					return new Size(FaxConstants.LegalPels, FaxConstants.LegalFineLines);
				default:
					throw new ArgumentOutOfRangeException("resolution");
			}
		}

		/// <summary>
		/// The first value is 203.2 for the three lowest modes while the second doubles at each
		/// step; FourByFour here gives 400 and 400, unlike the 406 × 391 pair in GetResolution.
		/// </summary>
		public static Resolution GetA4Resolution(FaxResolution resolution)
		{
			switch (resolution)
			{
				case FaxResolution.Standard:
					return new Resolution(203.2, 97.79);
				case FaxResolution.Fine:
					return new Resolution(203.2, 195.58);
				case FaxResolution.SuperFine:
					return new Resolution(203.2, 391.16);
				case FaxResolution.ThreeByThree:
					return new Resolution(300, 300);
				case FaxResolution.FourByFour:
					return new Resolution(400, 400);
				case FaxResolution.SixBySix:
					return new Resolution(600, 600);
				case FaxResolution.EightByEight:
					return new Resolution(800, 800);
				case FaxResolution.TwelveByTwelve:
					return new Resolution(1200, 1200);
				default:
					throw new ArgumentOutOfRangeException("resolution");
			}
		}
	}
}
