/*
 * Fixed fax page geometry: pel widths per paper size and resolution, line counts per page height,
 * paper sizes in millimetres and inches, and resolutions per millimetre and per inch. Inch values
 * are millimetres divided by 25.4. Several constants are computed from others at compile time, so
 * changing a base value such as A4NormalLines also moves its multiples.
 */
namespace Fax.Imaging
{
    public static class FaxConstants
    {
        public const int StandardFaxWidthPixels = 1728; // 1728 px
        public const int StandardFaxWidthMillimeters = 216; // 8.5 inch

        public const int LetterPels = 1728;
        public const int LegalPels = 1728;

        /// <summary>
        /// Fine doubles the standard line count: 1372 × 2 = 2744. A4 and US Letter use the same 2×
        /// step.
        /// </summary>
        public const int LegalNormalLines = 1372;
        public const int LegalFineLines = 2744;

        #region A4

        /// <summary>
        /// The A4 R4, R8 and R16 pel counts are the 216 mm width times 4, 8 and 16 pels per
        /// millimetre, e.g. 216 × 4 = 864 and 216 × 16 = 3456.
        /// </summary>
        public const int A4R8Pels = 1728;
        public const int A4R4Pels = 864;
        public const int A4R16Pels = 3456;
        /// <summary>
        /// Each fixed-dpi A4 width is 8.3 times its dots per inch, e.g. 300 × 8.3 = 2490 and 1200 ×
        /// 8.3 = 9960.
        /// </summary>
        public const int A4ThreeHundredPels = 2490;
        public const int A4FourHundredPels = 3320; 
        public const int A4SixHundredPels = 4980;
        public const int A4EightHundredPels = 6640;
        public const int A4TwelveHundredPels = 9960;

        #endregion

        #region B4 & A3

        public const int B4R4Pels = 1024;
        public const int B4R8Pels = 2048;
        public const int B4R16Pels = 4096;

        public const int A3R4Pels = 1216;
        public const int A3R8Pels = 2432;
        public const int A3R16Pels = 4864;

        #endregion

        // A4 or B4 or A3
        public const int A4WidthMillimeters = 216;
        public const int B4WidthMillimeters = 250;
        public const int A3WidthMillimeters = 297;

        // Widths
        public const int UsLegalWidthMillimeters = 216;

        public const int UsLetterWidthMillimeters = 216;

        public const double A4WidthInches = 216.0 / 25.4;
        public const double B4WidthInches = 250.0 / 25.4;
        public const double A3WidthInches = 297.0 / 25.4;

        #region Resolutions DPMM

        public const double R4A4PelsPerMillimeter = 4.0;
        public const double R4B4PelsPerMillimeter = 4.0;
        public const double R4A3PelsPerMillimeter = 4.0;

        public const double R8A4PelsPerMillimeter = 8.0;
        public const double R8B4PelsPerMillimeter = 8.0;
        public const double R8A3PelsPerMillimeter = 8.0;

        public const double R16A4PelsPerMillimeter = 16.0;
        public const double R16B4PelsPerMillimeter = 16.0;
        public const double R16A3PelsPerMillimeter = 16.0;

        #endregion
        
        #region Resolution DPI

        public const double R4A4PelsPerInch = 101.6;
        /// <summary>
        /// The B4 and A3 DPI values are their pel counts over the paper width in inches: 1024 ×
        /// 25.4 / 250 = 104.0384 and 1216 × 25.4 / 297 ≈ 103.9946. A4 gives exactly 864 × 25.4 /
        /// 216 = 101.6.
        /// </summary>
        public const double R4B4PelsPerInch = 104.0384;
        public const double R4A3PelsPerInch = 103.99461279461279;

        public const double R8A4PelsPerInch = 203.2;
        public const double R8B4PelsPerInch = 208.0768;
        public const double R8A3PelsPerInch = 207.98922558922558;

        public const double R16A4PelsPerInch = 406.4;
        public const double R16B4PelsPerInch = 416.1536;
        public const double R16A3PelsPerInch = 415.97845117845117;
        #endregion

        public const double ThreeHundredPelsPerInch = 300;
        public const double FourHundredPelsPerInch = 400;

        public const double SixHundredPelsPerInch = 600;
        public const double EightHundredPelsPerInch = 800;
        public const double TwelveHundredPelsPerInch = 1200;

        // A4       
        public const int A4NormalLines = 1145;
        /// <summary>
        /// Fine and super-fine are 2× and 4× A4NormalLines, so 2290 and 4580.
        /// </summary>
        public const int A4FineLines = A4NormalLines * 2;
        public const int A4SuperFineLines = A4NormalLines * 4;

        /// <summary>
        /// Each count is the A4 height in inches times the dpi, rounded up: 297 / 25.4 × 300 ≈
        /// 3507.9 gives 3508, and × 800 ≈ 9354.3 gives 9355.
        /// </summary>
        public const int A4ThreeHundredLines = 3508; // 300 dpi
        public const int A4FourHundredLines = 4678; // 400 dpi
        public const int A4SixHundredLines = 7016; // 600 dpi
        public const int A4EightHundredLines = 9355; // 800 dpi
        public const int A4TwelveHundredLines = 14032; // 1200 dpi

        // Letter
        public const int UsLetterNormalLines = 1078;
        /// <summary>
        /// US Letter standard lines are its 280 mm height times 3.85 lines per millimetre, which is
        /// 1078. Fine is twice that, 2156.
        /// </summary>
        public const int UsLetterFineLines = 2156;

        // Vertical
        public const int UsLetterHeightMillimeters = 280;
        public const int UsLegalHeightMillimeters = 356;

        public const int A4HeightMillimeters = 297;
        public const int B4HeightMillimeters = 353;
        public const double A3HeightMillimeters = 420.0;

        public const double A4HeightInches = 297.0 / 25.4;
        public const double B4HeightInches = 353.0 / 25.4;
        public const double A3HeightInches = 420.0 / 25.4;

        // Resolutions
        public const double NormalLinesPerMillimeter = 3.85;
        /// <summary>
        /// Fine and super-fine are 2× and 4× the normal rate of 3.85 lines per millimetre.
        /// </summary>
        public const double FineLinesPerMillimeter = 7.7;
        public const double SuperFineLinesPerMillimeter = 15.4;

        /// <summary>
        /// Lines per inch are lines per millimetre times 25.4: 3.85 × 25.4 = 97.79, which makes
        /// fine 195.58 and super-fine 391.16.
        /// </summary>
        public const double NormalLinesPerInch = 97.78999999999999;
        public const double FineLinesPerInch = NormalLinesPerInch * 2;
        public const double SuperFineLinesPerInch = NormalLinesPerInch * 4;

        public const double ThreeHundredLinesPerInch = 300; // 300 dpi
        public const double FourHundredLinesPerInch = 400; // 400 dpi
        public const double SixHundredLinesPerInch = 600; // 600 dpi
        public const double EightHundredLinesPerInch = 800; // 800 dpi
        public const double TwelveHundredLinesPerInch = 1200; // 1200 dpi
    }
}
