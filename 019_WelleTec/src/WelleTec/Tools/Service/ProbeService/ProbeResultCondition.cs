/*
 * Outcome level of a probe, ordered Success, Warning, Error from 0.
 */
namespace WelleTec.Tools.Service.ProbeService
{
	public enum ProbeResultCondition
	{
		Success,
		Warning,
		Error,
	}
}
