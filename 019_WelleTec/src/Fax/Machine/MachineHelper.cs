namespace Fax.Machine {
    using System;
    using System.Linq;
    using System.Net;

    /// <summary>
    /// Provides helper methods for determining things about the local machine.
    /// </summary>
    public static class MachineHelper
    {
        /// <summary>
        /// Checks if the specified name is the local machine.
        /// </summary>
        /// <param name="machine">The name of the machine.</param>
        /// <returns><c>true</c> if machine is the local machine.</returns>
        public static bool IsLocal(string machine)
        {
            bool result = string.Compare(machine, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                         string.Compare(machine, "localhost", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                         string.Compare(machine, "127.0.0.1", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                         string.Compare(machine, "::1", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                         string.Compare(machine, "0:0:0:0:0:0:0:1", StringComparison.InvariantCultureIgnoreCase) == 0;
            if (result)
            {
                return true;
            }

            // DNS is queried only when the names above fail. The lookup can block and can throw
            // SocketException if the host name does not resolve.
            var entry = Dns.GetHostEntry(Dns.GetHostName());

            // The comparison is ordinal, so the argument must equal an address's ToString form
            // exactly.
            return entry.AddressList.Any(address => string.CompareOrdinal(machine, address.ToString()) == 0);
        }

        /// <summary>
        /// Gets a value indicating whether this machine is Windows 2008 R2.
        /// </summary>
        /// <value><c>true</c> if this machine is Windows 2008 R2; otherwise, <c>false</c>.</value>
        public static bool IsWin2008R2
        {
            get
            {
                // Any 64-bit system that reports version 6.1 passes this test.
                bool result = Environment.Is64BitOperatingSystem &&
                       Environment.OSVersion.Version.Major == 6 &&
                       Environment.OSVersion.Version.Minor == 1;
                return result;
            }
        }
    }
}
