using System;

namespace Fax.WindowsInstaller
{
    /// <summary>
    /// Represents an msiexec exception.
    /// </summary>
    public class MsiException : Exception
    {
        // Stash the return code.
        private readonly int result;

        public MsiException(string message, int result)
            : base(message)
        {
            this.result = result;
        }

        public MsiException(string message, Exception innerException, int result)
            : base(message, innerException)
        {
            this.result = result;
        }

        public int Result
        {
            get { return this.result; }
        }

        /// <summary>
        /// Whether the install requires a reboot (result 3010).
        /// </summary>
        public bool RebootRequired
        {
            // Windows Installer code for success that needs a restart.
            get { return this.result == 3010; }
        }

        public bool UserCanceled
        {
            // Windows Installer code for an install cancelled by the user.
            get { return this.result == 1602; }
        }


    }
}
