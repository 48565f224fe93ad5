namespace Fax.Machine
{
    using System;
    using System.IO;

    /// <summary> Provides dot net installation information for the machine. </summary>
    public static class DotNetHelper
    {
        /// <summary>Gets the folder containing the specific dot net version installation. </summary>
        /// <param name="version">The dot net version.</param>
        /// <returns>The folder(directory) containing the dot net version.</returns>
        public static string GetExeFolder(DotNetVersion version)
        {
            string relative;
            // V30 always maps to the 32-bit Framework folder. Any other value, including undefined
            // enum values, throws.
            switch (version)
            {
                case DotNetVersion.V20:
                    // Is64BitPlatform is true for a 64-bit process and for a 32-bit process under
                    // WOW64.
                    relative = SystemInfo.Default.Is64BitPlatform() ? @"Microsoft.Net\Framework64\v2.0.50727" : @"Microsoft.Net\Framework\v2.0.50727";
                    break;
                case DotNetVersion.V30:
                    relative = @"Microsoft.Net\Framework\v3.0";
                    break;
                case DotNetVersion.V35:
                    relative = SystemInfo.Default.Is64BitPlatform() ? @"Microsoft.Net\Framework64\v3.5" : @"Microsoft.Net\Framework\v3.5";
                    break;
                case DotNetVersion.V40:
                    relative = SystemInfo.Default.Is64BitPlatform() ? @"Microsoft.Net\Framework64\v4.0.30319" : @"Microsoft.Net\Framework\v4.0.30319";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("version");
            }

            // For example, C:\Windows plus Microsoft.Net\Framework64\v4.0.30319 gives
            // C:\Windows\Microsoft.Net\Framework64\v4.0.30319. Whether the folder exists is not
            // checked.
            return Path.Combine(WindowsHelper.GetWindowsFolder(), relative);
        }
    }
}
