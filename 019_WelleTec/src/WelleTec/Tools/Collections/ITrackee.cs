/*
 * Declares two parameterless callbacks, one for activation and one for deactivation.
 */
namespace WelleTec.Tools.Collections
{
	public interface ITrackee
	{
		void OnActivate();
		void OnDeactivate();
	}
}
