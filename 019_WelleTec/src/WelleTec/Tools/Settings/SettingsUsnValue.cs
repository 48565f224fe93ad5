using System;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Types;
using WelleTec.Tools.TypeEditors;
using Fax.Diagnostics;

namespace WelleTec.Tools.Settings
{
    [Serializable]
    public class SettingsUsnValue : SettingsValue<int>
    {
        /// <summary>
        /// Left empty so that changes to the counter never mark the value or its Settings as
        /// modified.
        /// </summary>
        public override void SetModified()
        {
            // overriden to short-circuit SetModified behavior because ChangeUsn is never saved by the client
        }
    }
}
