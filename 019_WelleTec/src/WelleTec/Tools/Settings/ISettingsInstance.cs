/*
 * Lets a settings object be given its instance number; the property is write-only.
 */
namespace WelleTec.Tools.Settings
{
	public interface ISettingsInstance
	{
		int Instance { set; }
	}
}
