/*
 * FitWidth is the default value at 0, and Custom is 3.
 */
namespace RFViewer.Models
{
	public enum ZoomMode
	{
		FitWidth,
		FitHeight,
		FitBoth,
		Custom
	}
}
