/*
 * Describes one drawn annotation: its center, size and rotation, and a Shape name tagged with
 * AnnotationShape. It also holds outline thickness and fill, plus optional text with font family,
 * size and right-to-left direction.
 */
namespace Fax.WebApi
{
	public class Annotation
	{
		public double CenterX { get; set; }
		public double CenterY { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
		public double Rotation { get; set; }

		[EnumNameType(typeof(AnnotationShape))]
		public string Shape { get; set; }

		public double OutlineThickness { get; set; }
		public bool IsFilled { get; set; }

		public string Text { get; set; }
		public bool TextRightToLeft { get; set; }
		public string FontFamily { get; set; }
		public double FontSize { get; set; }
	}
}
