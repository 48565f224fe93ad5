using System.ComponentModel.Design;

using WelleTec.Tools.Machine;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;

namespace WelleTec.Tools.Settings
{
    /// <summary>
    /// Write-only: implementers are given the instance number but expose no getter for it.
    /// </summary>
    public interface ISettingsInstance
    {
        int Instance { set; }
    }

    public interface ISettingsStorageProvider
    {
        /// <summary>
        /// Persist settings to the underlying data store.
        /// </summary>
        void Save(Settings settings, SettingsValueCollection values);
        /// <summary>
        /// Load setting from the underlying data store.
        /// </summary>
        void Load(Settings settings, SettingsValueCollection values);
        /// <summary>
        /// Returns true if user settings are read-only.
        /// </summary>
        bool IsReadOnly();
        string Computer { get; set; }
        
    }


}
