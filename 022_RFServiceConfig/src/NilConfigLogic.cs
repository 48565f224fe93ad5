using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelleTec.Tools.Configuration;
using Service = WelleTec.Tools.Configuration.ProductInfo.Service;

namespace RFServiceConfig
{
    /// <summary>
    /// This class is necessary because many of our base objects are strongly typed. The
    /// nil logic class is a placeholder when a config type has not been selected yet.
    /// </summary>
    class NilConfigLogic : ConfigLogic
    {

        public override string Title { get { return "No Configuration Logic Type Selected"; } }

        /// <summary>
        /// The placeholder is always configurable and never loads, saves, edits or asks for a
        /// restart.
        /// </summary>
        protected override bool OnIsConfigurable()
        {
            return true;
        }

        protected override void OnLoadData()
        {
            
        }

        protected override void OnSaveData()
        {
            
        }

        protected override IEnumerable<Service> OnGetServicesToRestart()
        {
            // Empty rather than null so callers can enumerate without a check.
            return new Service[0];
        }

        protected override bool OnModify(IWin32Window parent)
        {
            return false;
        }
    }
}
