/*
 * Turns fax page sizes and fax resolution modes into image descriptors using fixed tables. Most
 * sizes pair a size in millimetres with a fixed pixel size for the chosen mode, so the descriptor
 * derives its pixels per inch from them. B4 instead pairs millimetres with a nominal resolution,
 * and the pixel counts are derived. The pixel and resolution tables are public and can be used on
 * their own.
 */
using System;
using System.Drawing;

namespace Fax.Imaging
{
    public static class ImageDescriptorFactory
    {
        /// <summary>
        /// Common and A4 both build 216 × 297 mm with the A4 pixel table. USLetter and USLegal have
        /// entries only for Standard and Fine, so any other mode throws ArgumentOutOfRangeException
        /// from their size lookup.
        /// </summary>
        public static ImageDescriptor GetFaxDescriptor(FaxSize size, FaxResolution faxResolution)
        {
            switch (size)
            {
                case FaxSize.Common:
                    var a4Size = GetA4PixelSize(faxResolution);
                    return ImageDescriptor.FromMillimetersAndPixels(216, 297, a4Size.Width, a4Size.Height);

                case FaxSize.USLegal:
                    var legalSize = GetLegalPixelSize(faxResolution);
                    return ImageDescriptor.FromMillimetersAndPixels(216, 356, legalSize.Width, legalSize.Height);

                case FaxSize.CommonUnlimitedLength:
                    throw new NotImplementedException();

                case FaxSize.B4:
                    // The (http://www.iso.org/iso/catalogue_detail?csnumber=7659) standard resolution, apparently.
                    SizeF resolution = GetResolution(faxResolution);
                    // Pixels come from inches × resolution, rounded: at Standard, 250 mm is 9.843
                    // in × 203 ≈ 1998 px and 353 mm is 13.898 in × 98 ≈ 1362 px.
                    return ImageDescriptor.FromMillimetersAndResolution(250, 353, resolution.Width, resolution.Height);

                case FaxSize.A3:
                    throw new NotImplementedException();

                case FaxSize.USLetter:
                    var usLetterSize = GetUsLetterPixelSize(faxResolution);
                    // 216 × 280 mm with 1728 × 1078 px at Standard gives 203.2 ppi across and
                    // about 97.8 ppi down.
                    return ImageDescriptor.FromMillimetersAndPixels(216, 280, usLetterSize.Width, usLetterSize.Height);

                case FaxSize.A4:
                    var a4PixelSize = GetA4PixelSize(faxResolution);
                    return ImageDescriptor.FromMillimetersAndPixels(216, 297, a4PixelSize.Width, a4PixelSize.Height);

                default:
                    throw new ArgumentOutOfRangeException("size");
            }
        }

        /// <summary>
        /// Nominal pixels per inch for each mode, Width as horizontal and Height as vertical; here
        /// only the B4 branch uses it.
        /// </summary>
        private static SizeF GetResolution(FaxResolution faxResolution)
        {
            switch (faxResolution)
            {
                case FaxResolution.Standard:
                    return new SizeF { Width = 203, Height = 98 };

                case FaxResolution.Fine:
                    return new SizeF { Width = 203, Height = 196 };

                case FaxResolution.SuperFine:
                    return new SizeF { Width = 203, Height = 391 };

                case FaxResolution.ThreeByThree:
                    return new SizeF { Width = 300, Height = 300 };

                case FaxResolution.FourByFour:
                    return new SizeF { Width = 406, Height = 391 };

                case FaxResolution.SixBySix:
                    return new SizeF { Width = 600, Height = 600 };

                case FaxResolution.EightByEight:
                    return new SizeF { Width = 800, Height = 800 };

                case FaxResolution.TwelveByTwelve:
                    return new SizeF { Width = 1200, Height = 1200 };

                default:
                    throw new ArgumentOutOfRangeException("faxResolution");
            }
        }

        /// <summary>
        /// Pixel width and height of a page for each mode. The three 1728-wide modes double the
        /// height at each step: 1145, 2290, 4580.
        /// </summary>
        public static Size GetA4PixelSize(FaxResolution resolution)
        {
            switch (resolution)
            {
                case FaxResolution.Standard:
                    return new Size(1728, 1145);

                case FaxResolution.Fine:
                    return new Size(1728, 2290);

                case FaxResolution.SuperFine:
                    return new Size(1728, 4580);

                case FaxResolution.ThreeByThree:
                    return new Size(2490, 3508);

                case FaxResolution.FourByFour:
                    return new Size(3320, 4678);

                case FaxResolution.SixBySix:
                    return new Size(4980, 7016);

                case FaxResolution.EightByEight:
                    return new Size(6640, 9355);

                case FaxResolution.TwelveByTwelve:
                    return new Size(9960, 14032);

                default:
                    throw new ArgumentOutOfRangeException("resolution");
            }
        }

        /// <summary>
        /// Only Standard and Fine have entries; both are 1728 wide, and Fine has twice the Standard
        /// height.
        /// </summary>
        public static Size GetUsLetterPixelSize(FaxResolution resolution)
        {
            switch (resolution)
            {
                case FaxResolution.Standard:
                    return new Size(1728, 1078);

                case FaxResolution.Fine:
                    return new Size(1728, 2156);

                default:
                    throw new ArgumentOutOfRangeException("resolution");
            }
        }

        /// <summary>
        /// Only Standard and Fine have entries; Fine is 2744 high, twice the Standard 1372.
        /// </summary>
        public static Size GetLegalPixelSize(FaxResolution resolution)
        {
            switch (resolution)
            {
                case FaxResolution.Standard:
                    return new Size(1728, 1372);
                case FaxResolution.Fine:
                    return new Size(1728, 2744);

                default:
                    throw new ArgumentOutOfRangeException("resolution");
            }
        }

        /// <summary>
        /// Resolutions for each mode, returned as the Resolution type. The three low modes share
        /// 203.2 across, and their vertical values double at each step; the other modes are square.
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
                    return new Resolution(300.0, 300.0);

                case FaxResolution.FourByFour:
                    return new Resolution(400.0, 400.0);

                case FaxResolution.SixBySix:
                    return new Resolution(600.0, 600.0);

                case FaxResolution.EightByEight:
                    return new Resolution(800.0, 800.0);

                case FaxResolution.TwelveByTwelve:
                    return new Resolution(1200.0, 1200.0);

                default:
                    throw new ArgumentOutOfRangeException("resolution");
            }
        }
    }
}
