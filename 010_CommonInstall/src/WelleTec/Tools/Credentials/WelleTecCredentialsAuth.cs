using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Reflection.Emit;
using System.Security.Principal;

namespace WelleTec.Tools.Credentials
{
    /// <summary>
    /// Possible authentication algorithms for WelleTec services.
    /// </summary>
    public enum WelleTecCredentialsAuth
    {
        /// <summary>
        /// Use NT Domain Credentials.
        /// </summary>
        NT,
        /// <summary>
        /// Use WelleTec Credentials.
        /// </summary>
        User,
    }
}
