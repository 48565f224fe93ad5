/*
 * Storage back end that saves and loads settings values, reports whether it is read-only and
 * targets a computer.
 */
namespace WelleTec.Tools.Settings
{
	public interface ISettingsStorageProvider
	{
		void Save(Settings settings, SettingsValueCollection values);
		void Load(Settings settings, SettingsValueCollection values);
		bool IsReadOnly();
		string Computer { get; set; }
	}
}
