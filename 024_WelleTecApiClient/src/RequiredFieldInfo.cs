using System;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// An object that holds the information required for GUI programs when filling in required fields.
    /// </summary>
    [Serializable()]
    public class RequiredFieldInfo
    {
        /// <summary>
        /// Instance data for the current object.
        /// </summary>
        private Server.RequiredFieldNames m_fieldName;
        private Server.RequiredFieldFlags m_flags;

        private RequiredFieldInfo ()
        {
        }

        /// <summary>
        /// Internal only constructor for storing info about required or dependent fields.
        /// </summary>
        internal RequiredFieldInfo (Server.RequiredFieldNames fieldName, Server.RequiredFieldFlags flags)
        {
            m_fieldName = fieldName;
            m_flags = flags;
        }

        /// <summary>
        /// A simple method for checking requirements by purpose.
        /// </summary>
        /// <param name="requestedFlags">Pass in the request reason.  Send.Required implies Send.Optional, but Send.Optional does not imply Send.Required.</param>
        public bool RequiredFor (Server.RequiredFieldFlags requestedFlags)
        {
            // NONE needs its own test: (m_flags & 0) == 0 always holds, so the general test would
            // report every field. Here only fields with no flags match.
            if (requestedFlags == Server.RequiredFieldFlags.NONE)
            {
                return (m_flags == Server.RequiredFieldFlags.NONE);
            }
            // Every requested bit must be set: flags 0b101 satisfy a request of 0b001 but not one
            // of 0b011.
            return ((m_flags & requestedFlags) == requestedFlags);
        }
    }
}
