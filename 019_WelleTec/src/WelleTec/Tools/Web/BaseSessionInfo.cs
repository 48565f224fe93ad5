/*
 * Holds a serializable set of per-session culture, UI culture and text direction, meant to be
 * subclassed. UICulture falls back to neutral English when first read. Culture has no default and
 * may stay null. FlowLeftToRight starts true.
 */
using System;
using System.Globalization;

namespace WelleTec.Tools.Web
{
    [Serializable()]
    public abstract class BaseSessionInfo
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
                // The default is created and stored on first read, so later reads return the same
                // instance.
                if (m_UICulture == null)
                {
                    m_UICulture = new CultureInfo("en");
                }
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
