using System.Drawing;

namespace Fax.Imaging
{
	/// <summary>
	/// Image Work
	/// </summary>
    public class ImageWork
    {
	    /// <summary>
	    /// Gets or sets the image.
	    /// </summary>
	    public Image Image { get; set; }

	    /// <summary>
	    /// Gets or sets the work.
	    /// </summary>
	    public FaxFormatterWork Work { get; set; }
    }
}
