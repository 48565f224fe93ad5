/*
 * Base type for one configurable item. Public wrappers call the abstract On* hooks and rethrow any
 * failure as an Exception whose localized message names Title, keeping the original as the inner
 * exception. A modified flag links the steps. LoadData clears it and records CheckData as the
 * loaded baseline. Modify and Copy can set it. SaveData writes through OnSaveData only while it is
 * set, then raises Updated. LoadData should run before Copy, because Copy compares against the
 * baseline that LoadData records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig
{
    public abstract class ConfigLogic
    {
        private readonly Localizer loc = new Localizer();
        private string serverName = string.Empty;
        private bool modified;
        private bool updated;
        /// <summary>
        /// Holds the CheckData value read right after a successful load; Copy compares against it.
        /// </summary>
        private string loadedCheckData;

        protected ConfigLogic()
        {
        }

        public bool Updated
        {
            get
            {
                return updated;
            }
        }

        [Browsable(false)]
        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                // Null or empty input becomes the local machine name. Any other input loses
                // leading and trailing backslashes, so "\\HOST" is stored as "HOST" and subclasses
                // can prepend the UNC marker themselves.
                serverName = value;
                if (string.IsNullOrEmpty(serverName))
                {
                    serverName = Environment.MachineName;
                }
                else
                {
                    serverName = value.Trim('\\');
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The title for the config item"), Category("Appearance")]
        public abstract string Title { get; }

        public bool IsConfigurable()
        {
            try
            {
                return OnIsConfigurable();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(loc.Get("IsConfigurable.Exception", "An error occurred determing if the services using {0} are installed"), Title), e);
            }
        }

        public void LoadData()
        {
            try
            {
                OnLoadData();
                // The flag is cleared only after the hook succeeds. The baseline is read after the
                // hook because the hook is what fills CheckData.
                modified = false;
                loadedCheckData = CheckData;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(loc.Get("LoadData.Exception", "An error occurred loading {0}"), Title), e);
            }
        }

        public void SaveData()
        {
            try
            {
                // Nothing is written without a pending change. If OnSaveData throws, modified
                // stays set and Updated is not raised, so a later SaveData tries again.
                if (modified)
                {
                    OnSaveData();
                    modified = false;
                    // Nothing in this class resets updated, so once a save has gone through it
                    // stays true for the object's lifetime.
                    updated = true;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(loc.Get("SaveData.Exception", "An error occurred saving {0}"), Title), e);
            }
        }

        public string DisplayData { get; protected set; }

        protected string CheckData { get; set; }

        public IEnumerable<Service> GetServicesToRestart()
        {
            try
            {
                return OnGetServicesToRestart();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(loc.Get("GetServicesToRestart.Exception", "An error occurred getting dependent services for {0}"), Title), e);
            }
        }

        public void Modify(IWin32Window parent)
        {
            try
            {
                // A false result, such as a cancelled dialog, leaves any earlier pending change in
                // place instead of clearing it.
                if (OnModify(parent))
                {
                    modified = true;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(loc.Get("Modify.Exception", "An error occurred modifying {0}"), Title), e);
            }
        }

        public void Copy(ConfigLogic logic)
        {
            OnCopyData(logic);
        }

        protected virtual void OnCopyData(ConfigLogic logic)
        {
            DisplayData = logic.DisplayData;
            CheckData = logic.CheckData;
            // The flag follows whether the copied CheckData differs from this object's loaded
            // baseline, so copying back the loaded value clears a pending change.
            modified = (CheckData != loadedCheckData);
        }

        public bool RestartRequested { get; protected set; }

        public string RestartMessage { get; protected set; }

        protected abstract bool OnIsConfigurable();

        protected abstract void OnLoadData();

        protected abstract void OnSaveData();

        protected abstract IEnumerable<Service> OnGetServicesToRestart();

        protected abstract bool OnModify(IWin32Window parent);
    }
}
