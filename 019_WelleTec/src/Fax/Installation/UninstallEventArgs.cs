namespace Fax.Installation
{
    /// <summary>
    /// Provides arguments for IInstaller implementations during uninstall.
    /// </summary>
    public class UninstallEventArgs : InstallerEventArgs
    {
        /// <summary>
        /// Passes the clean flag through to the base class unchanged.
        /// </summary>
        public UninstallEventArgs(IInstallerContext context, bool clean)
            : base(context, clean)
        {
        }
    }
}
