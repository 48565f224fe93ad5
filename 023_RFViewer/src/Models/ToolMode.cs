/*
 * Members take implicit values from zero, so Pan is the default value.
 */
namespace RFViewer.Models
{
	public enum ToolMode
	{
		Pan,
		SelectionBox,
		Edit,
		Rectangle,
		SolidRectangle,
		Ellipse,
		SolidEllipse,
		Freehand,
		Text,
		Line
	}
}
