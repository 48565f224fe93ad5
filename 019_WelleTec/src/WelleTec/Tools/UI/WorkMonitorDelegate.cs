/*
 * Generic work function mapping one argument to a result.
 */
namespace WelleTec.Tools.UI
{
	public delegate TResult WorkMonitorDelegate<TArgument, TResult>(TArgument argument);
}
