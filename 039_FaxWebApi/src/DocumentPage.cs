/*
 * One rendered page image of a document: pixel size, horizontal and vertical resolution, page
 * number and image URL. Scale defaults to 1.0.
 */
namespace Fax.WebApi
{
	public class DocumentPage : IPage
	{
		public DocumentPage()
		{
			Scale = 1.0;
		}

		public string DocumentId { get; set; }
		public int PixelWidth { get; set; }
		public int PixelHeight { get; set; }
		public double HorizontalResolution { get; set; }
		public double VerticalResolution { get; set; }
		public double Scale { get; set; }
		public int Page { get; set; }
		public string ImageUrl { get; set; }
	}
}
