/*
 * The implicit values run from 0 to 2, so None is the default value.
 */
namespace RFViewer.Models
{
	public enum SourceMessageResult
	{
		None,
		Affirmative,
		Negative
	}
}
