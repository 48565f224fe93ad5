/**---------------------------------------------------------------------------
File:	
	CallerInfo.cs

Description:
	This implements a CallerInfo object.  We use this object instead of
		directly passing the user ID on error logging for remote module
		calls so that we can keep track of the target user (in case of
		impersonation) as well as the calling user (login ID).
 ---------------------------------------------------------------------------
*/

using System;


namespace WelleTec.Api.Common
{
    /// <summary>
    /// Summary description for CallerInfo.
    /// </summary>
    [Serializable]
    public class CallerInfo
    {
        /// <summary>
        /// Login ID of the caller; UserDesc always starts from this value.
        /// </summary>
        public string m_strLoginID;
        /// <summary>
        /// Target user when impersonating; null, empty or equal to the login ID means no
        /// impersonation.
        /// </summary>
        public string m_strImpersonationID;
        public string m_strModule;
        public string m_strUICultureName;
        public Guid m_guidInstance;

        /// <summary>
        /// Fields are public and set by the caller; nothing is required at construction.
        /// </summary>
        public CallerInfo()
        {
        }

        /// <summary>
        /// Text for log entries: "bob" alone, or "bob(as alice)" when impersonating alice.
        /// </summary>
        public string UserDesc
        {
            get
            {
                // just return the login desc
                string desc = m_strLoginID;

                // see if the imp is set and it isn't the same user
                if (m_strImpersonationID != null
                    && m_strImpersonationID.Length > 0
                    && string.Compare(m_strLoginID,
                                      m_strImpersonationID,
                                      true) != 0)
                {
                    // The case-insensitive compare above means "Bob" impersonating "bob" logs as
                    // plain "Bob".
                    desc = string.Format("{0}(as {1})",
                                         desc,
                                         m_strImpersonationID);
                }

                // A null login ID with no impersonation yields null.
                return desc;
            }
        }
    }
}
