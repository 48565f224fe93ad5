/*
 * Signature of handlers called with the Toast that was navigated.
 */
namespace WelleTec.Tools.UI.Toast
{
	public delegate void NavigateEventHandler(Toast toast);
}
