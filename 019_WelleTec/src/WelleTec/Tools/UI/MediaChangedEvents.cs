/*
 * Signature of handlers for media change events, taking MediaChangeEventArgs.
 */
namespace WelleTec.Tools.UI
{
	public delegate void MediaChangeEventHandler(object sender, MediaChangeEventArgs e);
}
