/*
 * Exception whose message reports the licensed user count and that no more users can be created.
 */
using System;

namespace WelleTec.Api.Remoting
{
    public class UserLimitException : Exception
    {
        /// <summary>
        /// The count is only written into the message text and is not kept in any property.
        /// </summary>
        public UserLimitException(int iMaxUsers)
            : base(string.Format("Server is only licensed for {0} users and has reached the limit; no more users can be created.", iMaxUsers))
        {
        }
    }
}
