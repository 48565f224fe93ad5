using System.Drawing;

namespace WelleTec.Tools
{
    /// <summary>
    /// Contains helpful font methods
    /// </summary>
    public class Fonts
    {
        /// <summary>
        /// Copies a font and adds a bold quality
        /// </summary>
        /// <param name="fontSrc">The source font</param>
        /// <returns></returns>
        public static Font CreateBoldFont(Font fontSrc)
        {
            // Keeps the existing style bits and adds Bold, so Italic becomes Italic|Bold. This
            // constructor uses GraphicsUnit.Point, so a source font measured in another unit has
            // its size read as points. The caller owns and must dispose the new Font.
            return new Font(fontSrc.FontFamily, fontSrc.Size, fontSrc.Style | FontStyle.Bold);
        }
    }
}
