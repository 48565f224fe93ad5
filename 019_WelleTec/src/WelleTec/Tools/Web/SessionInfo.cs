/*
 * Holds the serializable per-user culture, UI culture and text direction that Page keeps in
 * session state. Both cultures start null, which makes Page.SetupCulture negotiate them from the
 * browser. FlowLeftToRight starts true.
 */
using System;
using System.Globalization;

namespace WelleTec.Tools.Web
{
    [Serializable()]
    public class SessionInfo
    {
        private CultureInfo m_Culture;
        private CultureInfo m_UICulture;
        private bool m_FlowLeftToRight = true;

        public CultureInfo Culture
        {
            get
            {
                return m_Culture;
            }
            set
            {
                m_Culture = value;
            }
        }

        public CultureInfo UICulture
        {
            get
            {
                // No default is supplied here, so this returns null until it is set.
                return m_UICulture;
            }
            set
            {
                m_UICulture = value;
            }
        }

        public bool FlowLeftToRight
        {
            get
            {
                return m_FlowLeftToRight;
            }
            set
            {
                m_FlowLeftToRight = value;
            }
        }
    }
}
