/*
 * Carries both errors from a failed SQL transaction: the original error and, if the rollback also
 * failed, the rollback error. The message says whether the rollback succeeded.
 */
using System;

namespace WelleTec.Tools
{
    public class DbHelperTransactionException : Exception
    {
        public Exception OriginalException;
        public Exception RollbackException;

        public DbHelperTransactionException(Exception original, Exception rollback) 
            : base(GetMessage(rollback))
        {
            this.OriginalException = original;
            this.RollbackException = rollback;
        }

        /// <summary>
        /// A null rollback exception means the rollback went through, so the message reports
        /// success. Any non-null value reports a failed rollback.
        /// </summary>
        static string GetMessage(Exception rollback)
        {
            if (rollback == null)
                return string.Format("SQL error occurred; transaction rollback succeeded.");
            else
                return string.Format("SQL error occurred; transaction rollback failed.");
        }
    }
}
