/*
 * Five named upgrade situations, numbered implicitly from zero in declared order.
 */
namespace WelleTec.Install
{
	public enum UpgradeSituation
	{
		TooOld,
		TooNew,
		NeedsServiceRelease,
		Upgradable,
		NoNeedToUpgrade
	}
}
