namespace Fax.Configuration
{
    /// <summary>
    /// Identifies an operating system feature or service.
    /// </summary>
    public enum WindowsServerFeature
    {
        /// <summary>
        /// Operating system features that setup checks for or enables.
        /// </summary>
        Asp,
        AspDotNet,
        IsapiExt,

        DotNet30
    }
}
